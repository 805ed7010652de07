using System;
using System.Diagnostics;

namespace Sydavan.ClientMgt
{
	/**********
	 * Utility
	 **********/
	internal partial class Utility
	{
		/// <summary>
		/// Writes a line to the trace listeners, under the category of this library.
		/// </summary>
		/// <param name="message">The line to write</param>
		static internal void DbgTrace(string message)
		{
			// The category lets listeners tell this library's lines apart.
			Trace.WriteLine(message, "Sydavan.ClientMgt");
		}
	}
}
