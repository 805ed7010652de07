using System;

namespace Sydavan.ClientMgt
{
	/// <summary>
	/// This component is the root of the object hierarchy.
	/// </summary>
	public class SydavanRoot
	{
		private Store _localStore;
		private RemoteStoreCollection _remoteStoreCollection;
		private RemoteStore _remoteClientConfig;
		private bool _isGeosLicensed;

		/// <summary>
		/// Creating or refreshing the collection doubles as the licence probe.
		/// GeoServerNotLicensedException clears the flag and leaves the collection as it was, which
		/// is null if it was never created; other exceptions propagate.
		/// </summary>
		private void RefreshRemoteStoreCollection()
		{
			try
			{
				if (_remoteStoreCollection == null)
				{
					_remoteStoreCollection = new RemoteStoreCollection();
				}
				else
				{
					_remoteStoreCollection.Refresh();
				}
				_isGeosLicensed = true;
			}
			catch (GeoServerNotLicensedException)
			{
				_isGeosLicensed = false;
			}
		}

		private void Refresh()
		{
			IAsyncResult asyncResult = null;

			// The local refresh runs asynchronously while the remote collection is refreshed on
			// this thread, and EndRefresh then waits for it.
			asyncResult = _localStore.BeginRefresh(null, null);
			RefreshRemoteStoreCollection();
			_localStore.EndRefresh(asyncResult);
		}

		public SydavanRoot()
		{
			_localStore = new Store();
			_remoteStoreCollection = null;
			Refresh();
		}

		/// <summary>The Store object for the local store.  Has type <code>IStore</code>.</summary>
		public IStore LocalStore
		{
			get
			{
				return _localStore;
			}
		}
		
		/// <summary>A collection of remote stores.  Has type <code>IRemoteStoreCollection</code>.</summary>
		public IRemoteStoreCollection RemoteStores
		{
			get
			{
				if (_remoteStoreCollection == null)
				{
					// This can still be null afterwards when remote stores are not licensed.
					RefreshRemoteStoreCollection();
				}
				return _remoteStoreCollection;
			}
		}

		/// <summary>True if this system has been licensed to connect to
		/// remote store servers.</summary>
		public bool IsGeosLicensed
		{
			get
			{
				// Every read refreshes the whole remote collection to re-test the licence.
				RefreshRemoteStoreCollection();
				return _isGeosLicensed;
			}
		}
		public void SetClientRetryParameters(int numTries, int secondsBetweenTries)
		{
			int climgtStatus;
			
			// Both ranges are inclusive (1 to 10 tries, 0 to 30 seconds) and are checked before
			// the native call.
			if (numTries < 1 || numTries > 10)
			{
				throw new ArgumentOutOfRangeException("numTries");
			}
			if (secondsBetweenTries < 0 || secondsBetweenTries > 30)				
			{
				throw new ArgumentOutOfRangeException("secondsBetweenTries");
			}
			climgtStatus = CLIMGT_Interop.Climgt_set_retry_params(numTries, secondsBetweenTries);
			if (climgtStatus != (int)StateServerErrors.OK)
			{
				throw new ClientManagementException(climgtStatus.ToString() + " returned from Climgt_set_retry_params");
			}
		}
	}
}
