/*
 * Calls Climgt_init only while the static _initialized flag is still false, then sets the flag; it
 * sets neither Result nor Exception.
 */
using System;

namespace Sydavan.ClientMgt
{
	internal class InitWorkItem : WorkItem
	{
		static bool _initialized = false;

		public InitWorkItem(AsyncCallback callback, object asyncState) : base (callback, asyncState) {}	

		public override void DoWork()
		{
			if (!_initialized)
			{
	            CLIMGT_Interop.Climgt_init();
	            _initialized = true;
			}
			Utility.DbgTrace("Climgt_init()");
		}
	}
}
