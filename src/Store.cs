using System;
using System.Security;
using System.Collections.Specialized;

namespace Sydavan.ClientMgt
{
	/// <summary>
	/// This component describes a store.  A store is a collection of hosts.
	/// </summary>
	/// This component is creatable.<br>You may call any of this <br>
	/// component's members or <br>
	/// change any of this component's properties <br>
	/// at any time.
	/// <seealso cref="Sydavan.ClientMgt.IStore" />
	public partial class Store : IStore
	{
		static Store()
		{
			StaticInitializer();
		}
	  
		private static bool climgt_init = false;

		// fire event when store status has changed
		public virtual event StoreChangedEventHandler StoreStatusChanged;

		// fire event when store statistics have changed
		public virtual event StoreChangedEventHandler StoreStatisticsChanged;
		public virtual event LocalHostAvailabilityChangedHandler LocalHostAvailabilityChanged;
		private bool _autoRefresh;
		private bool _autoRefreshRunning;
		private bool _isDisposed;
		private HostCollection _hosts;
		private BackupRestore _backupRestore;
		private MGTI_STOR_INFO storeInfo;

		private static void StaticInitializer()
		{
		}
	 
		/// <summary>Refresh the store record.</summary>
		/// Updates the store record after a change has occurred on the store server.
		/// <p><b>Example</b>
		/// <pre>
		///  Dim store As Store
		///
		///  '... code to connect to a store goes here ...
		///  '... some code that may have changed the store goes here ...
		///
		///  store.Refresh()
		///
		///  MsgBox "New store version is: " &amp; store.StoreVersionNumber
		///  End Sub
		///  </pre>
		public virtual void Refresh()
		{
			// Blocks until the store info arrives, then updates it and raises change events as
			// EndRefresh does.
			EndRefresh(BeginRefresh(null, null));
		}

		private AsyncCallback hostChangeCallback;

		// start the async wait for a host change event
		private void StartAutoRefresh()
		{
			// At most one wait is outstanding. If auto-refresh is turned off and on again before
			// the pending wait completes, this returns early, and the pending callback then sees
			// _autoRefresh true and re-arms the same chain. Called under lock(this) from the
			// setter.
			if (_autoRefreshRunning)
			{
				return;
			}
			_autoRefreshRunning = true;
			// The flag is set before queuing, so a callback that fires immediately sees the wait
			// as running.
			StateChangeServices.Instance.BeginWaitForHostChange(UInt32.MaxValue, hostChangeCallback, null);
		}

		// async host change event has occurred, callback invoked
		private void HostChangeCallback(IAsyncResult asyncResult)
		{
			bool isAutoRefresh = false;
			bool isLeavingAutoRefresh = false;
			
			// The flag is sampled once under the lock so this callback makes one consistent
			// decision. Clearing _autoRefreshRunning here lets a later enable start a new wait.
			lock(this)
			{
				isAutoRefresh = _autoRefresh;
				// if we are leaving auto-refresh mode, set our flag so we won't restart the
				// async wait for host changed event
				if (isAutoRefresh == false)
				{
					isLeavingAutoRefresh = true;
					_autoRefreshRunning = false;
				}
			}
			// Failures of the wait, or of starting the refreshes, are swallowed so the callback
			// thread survives and the wait is still re-armed below.
			try
			{
				StateChangeServices.Instance.EndWaitForHostChange(asyncResult);
				if (isAutoRefresh)
				{
					// start async store refresh
					BeginRefresh(storeAutoRefreshCallback, null);
					// start async host list refresh
					Hosts.BeginRefresh(hostListAutoRefreshCallback, null);
				}
			}
			catch (Exception)
			{
				// we don't want our app to puke at this point
			}
			// if we haven't left auto-refresh mode we need to restart the async wait for a host
			// changed event
			if (isLeavingAutoRefresh == false)
			{
				// Re-armed outside the try, so a failed wait does not end auto-refresh while it is
				// on.
				StateChangeServices.Instance.BeginWaitForHostChange(UInt32.MaxValue, hostChangeCallback, null);
			}
		}

		private AsyncCallback storeAutoRefreshCallback;

		// async store refresh operation completed, callback invoked
		private void StoreAutoRefreshCallback(IAsyncResult asyncResult)
		{
			try
			{
				// Swallowed because this runs on a callback thread. A failed refresh keeps the
				// previous store info.
				EndRefresh(asyncResult);
			}
			catch (Exception)
			{
				// we don't want our app to puke at this point
			}
		}

		private AsyncCallback hostListAutoRefreshCallback;
		
		// async host list refresh operation completed, callback invoked
		private void HostListAutoRefreshCallback(IAsyncResult asyncResult)
		{
			try
			{
				// A failed host list refresh is swallowed for the same reason.
				Hosts.EndRefresh(asyncResult);
			}
			catch (Exception)
			{
				// we don't want our app to puke at this point
			}
		}

		/// <summary>
		/// Runs under the StateChangeServices lock. When unavailable, the status is set to Unknown
		/// at once; when available again, asynchronous store and host refreshes start and their
		/// results arrive through the auto-refresh callbacks. LocalHostAvailabilityChanged
		/// subscribers are told last in both cases.
		/// </summary>
		private void UpdateStoreAvailability(bool isUnavailable)
		{
			if (isUnavailable)
			{
				SetStatus(StoreStatus.Unknown);
			}
			else
			{
				// start async store refresh
				BeginRefresh(storeAutoRefreshCallback, null);
				// start async host list refresh
				Hosts.BeginRefresh(hostListAutoRefreshCallback, null);
			}
			Utility.FireEvent(LocalHostAvailabilityChanged, isUnavailable);
		}

		/// <summary>Return or set whether auto-refresh mode is on.</summary>
		/// Auto-refresh keeps the store information up-to-date with the store server
		/// (without requiring you to call {@link #Refresh()}.
		public virtual bool AutoRefresh
		{
			get
			{
				return _autoRefresh;
			}
			set
			{
				// Uses the same lock as HostChangeCallback, so _autoRefresh and
				// _autoRefreshRunning change together.
				lock(this)
				{
					// only set AutoRefresh if the value is actually different
					if (value != _autoRefresh)
					{
						if (value)
						{
							_autoRefresh = true;
							StartAutoRefresh();
						}
						else
						{
							_autoRefresh = false;
							// an async wait-for-host-event is outstanding, as soon as the operation
							// times out or gets invoked the _autoRefresh flag will stop the event from
							// relooping
						}
					}
				} // lock

			}
		}

		/// <summary>A list of all the hosts in the store.</summary>
		public virtual IHostCollection Hosts
		{
			get
			{
				return _hosts;
			}
		}

		/// <summary>The backup and restore manager.</summary>
		public virtual BackupRestore BackRest
		{
			get
			{
				return _backupRestore;
			}
		}

		/// <summary>Return a collection of application names that are in the store.</summary>
		/// <returns>Collection of application names</returns>
		public virtual StringCollection GetAppNames()
		{
			return EndGetAppNames(BeginGetAppNames(null, null));
		}
		public virtual IAsyncResult BeginGetAppNames(AsyncCallback callback, object asyncState)
		{	
			return ManagementServices.Instance.BeginGetAppNames(callback, asyncState);
		}
		public virtual StringCollection EndGetAppNames(IAsyncResult asyncResult)
		{	
			return ManagementServices.Instance.EndGetAppNames(asyncResult);
		}
		public virtual IAsyncResult BeginRefresh(AsyncCallback callback, object asyncState)
		{	
			return ManagementServices.Instance.BeginGetStoreInfo(callback, asyncState);
		}

		/// <summary>Stop every active host in the store.</summary>
		/// Tells every active host on the store
		/// to stop. Only active hosts are stopped--hosts that are not active are not affected.
		/// <p><b>Example</b>
		/// <pre>
		///  Dim store As Store
		///
		///  '... code to create/access a store goes here ...
		///  '... some code that may have started every host in the store goes here ...
		///
		///  store.StopAllHosts()
		///  MsgBox "After the stopping operation, all hosts should be inactive"
		///  End Sub
		///  </pre>
		/// @see #StartAllHosts
		/// @see #RestartAllHosts
		public virtual void StopAllHosts()
		{
			EndStopAllHosts(BeginStopAllHosts(null, null));
		}
		public virtual IAsyncResult BeginStopAllHosts(AsyncCallback callback, object asyncState)
		{	
			return ManagementServices.Instance.BeginDoCommand(UInt32.MaxValue, (uint)Commands.HOST_STOP, callback, asyncState);
		}
		public virtual void EndStopAllHosts(IAsyncResult asyncResult)
		{	
			ManagementServices.Instance.EndDoCommand(asyncResult);
		}
		
		/// <summary>Restart every stopped host in the store.</summary>
		/// Tells every inactive host on the store
		/// to restart. Only inactive hosts are restarted--hosts that are already active are not affected.
		/// <p><b>Example</b>
		/// <pre>
		///  Dim store As Store
		///
		///  '... code to create/access a store goes here ...
		///  '... some code that may have stopped every host in the store goes here ...
		///
		///  store.StartAllHosts()
		///  MsgBox "After the starting operation, all hosts should be active"
		///  End Sub
		///  </pre>
		/// @see #StopAllHosts
		/// @see #RestartAllHosts
		public virtual void StartAllHosts()
		{
			EndStartAllHosts(BeginStartAllHosts(null, null));
		}
		public virtual IAsyncResult BeginStartAllHosts(AsyncCallback callback, object asyncState)
		{	
			return ManagementServices.Instance.BeginDoCommand(UInt32.MaxValue, (uint)Commands.HOST_START, callback, asyncState);
		}
		public virtual void EndStartAllHosts(IAsyncResult asyncResult)
		{	
			ManagementServices.Instance.EndDoCommand(asyncResult);
		}

		/// <summary>Stop and then restart every host in the store.</summary>
		/// Tells every host on the store to stop, then to restart.
		/// Every host will be restarted, regardless of its initial state.
		/// <p><b>Example</b>
		/// <pre>
		///  Dim store As Store
		///
		///  '... code to create/access a store goes here ...
		///  '... some code that may have started some hosts on the store goes here ...
		///
		///  store.RestartAllHosts()
		///  MsgBox "After the restart, all hosts should be active"
		///  End Sub
		///  </pre>
		/// @see #StartAllHosts
		/// @see #StopAllHosts
		public virtual void RestartAllHosts()
		{
			EndRestartAllHosts(BeginRestartAllHosts(null, null));
		}
		public virtual IAsyncResult BeginRestartAllHosts(AsyncCallback callback, object asyncState)
		{	
			return ManagementServices.Instance.BeginDoCommand(UInt32.MaxValue, (uint)Commands.HOST_RESET, callback, asyncState);
		}
		public virtual void EndRestartAllHosts(IAsyncResult asyncResult)
		{	
			ManagementServices.Instance.EndDoCommand(asyncResult);
		}
		
		/// <summary>Remove all objects from the store.</summary>
		public virtual void ClearAllObjects()
		{
			EndClearAllObjects(BeginClearAllObjects(null, null));
		}
		public virtual IAsyncResult BeginClearAllObjects(AsyncCallback callback, object asyncState)
		{	
			return ManagementServices.Instance.BeginClearStore(callback, asyncState);
		}
		public virtual void EndClearAllObjects(IAsyncResult asyncResult)
		{	
			ManagementServices.Instance.EndClearStore(asyncResult);
		}
		/// <summary>Start a test to check the operation of the hosts in the store.</summary>
		/// Tests only check that the hosts are operating properly. Tests do
		/// not look for information that may exist in a single host.
		/// Tests are asynchronous and will not run if the store is otherwise busy.
		/// To determine the result of the test, you must wait for the {@link #Store_IStore_StoreStatusChanged StoreStatusChanged()} 
		/// event to occur, then check the {@link Sydavan.ClientMgt.IStore#Status StoreStatus} 
		/// property.
		///
		/// <p><b>Example</b>
		/// <pre>
		///  Private Store As WithEvents
		///
		///  Private Sub btnRunTest_Click()
		///      Store.TestStore
		///      If Store.Status = StoreStatusTestRunning Then
		///          MsgBox "The test is running now, status will be reported when finished"
		///      Else
		///          MsgBox "The test did not run, you probably have another management command pending"
		///      End If
		///  End Sub
		///
		///  Private Sub Store_StoreStatusChanged()
		///      MsgBox "The test is complete, status is: " &amp; Store.Status
		///  End Sub
		///  </pre>
		/// @see #Store::StoreStatusChanged StoreStatusChanged
		public virtual void TestStore()
		{
			EndTestStore(BeginTestStore(null, null));
		}
		public virtual IAsyncResult BeginTestStore(AsyncCallback callback, object asyncState)
		{	
			return ManagementServices.Instance.BeginTestStore(callback, asyncState);
		}
		public virtual void EndTestStore(IAsyncResult asyncResult)
		{	
			ManagementServices.Instance.EndTestStore(asyncResult);
		}

		public virtual void QueueAsyncCallback(AsyncCallback callback, object asyncState)
		{
			// Invokes the callback with a new MgtiAsyncResult carrying asyncState, without any
			// service call.
			Utility.FireEvent(callback, new MgtiAsyncResult(asyncState));
		}

		/// <summary>The amount of memory the store has dynamically allocated to hold objects.</summary>
		public virtual uint ObjectMemoryMegabytes
		{
			// Rounds up: 1 KB gives 1 MB, 1024 KB gives 1 MB, 1025 KB gives 2 MB, and 0 stays 0.
			get
			{
				// round up to 1 MB
				return (uint)Math.Ceiling(ObjectMemoryKBytes / 1024.0);
			}
		}

		protected void RaiseStoreStatusChanged(IStore store)
		{
			// The local copy guards against a concurrent unsubscribe between the check and the
			// call.
			StoreChangedEventHandler eventDelegate = StoreStatusChanged;
			if (eventDelegate != null)
			{
				eventDelegate(store);
			}
		}
		protected void RaiseStoreStatisticsChanged(IStore store)
		{
			StoreChangedEventHandler eventDelegate = StoreStatisticsChanged;
			if (eventDelegate != null)
			{
				eventDelegate(store);
			}
		}
		protected void RaiseLocalHostAvailabilityChanged(bool isUnavailable)
		{
			LocalHostAvailabilityChangedHandler eventDelegate = LocalHostAvailabilityChanged;
			if (eventDelegate != null)
			{
				eventDelegate(isUnavailable);
			}
		}
	} // public class Store
}
