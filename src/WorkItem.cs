using System;

namespace Sydavan.ClientMgt
{
    /// <summary>
    /// Base WorkItem - Extend to define work.
    /// </summary>
    internal abstract class WorkItem
    {
        private MgtiAsyncResult _asyncResult;
        private AsyncCallback _callback;
        private WorkItem linkedWorkItem;

        protected WorkItem(AsyncCallback callback, Object asyncState)
        { 
            _asyncResult = new MgtiAsyncResult(asyncState);
            _callback = callback;
            linkedWorkItem = null;
        }

        /// <summary>
        /// Returning false means items of a class that does not override this are never merged in
        /// WorkItemQueue; each is queued and run on its own.
        /// </summary>
        internal virtual bool IsEquivalentRequest(object workItem) {
            // For the benefit of classes that extend this class
            return false;
        }

        /// <summary>
        /// WorkItemQueue's Hashtable hashes with this, so equivalent items must return equal codes,
        /// or an equivalent item already queued is not found. The same value for every item keeps
        /// that rule, but each lookup then compares against every queued item.
        /// </summary>
        internal virtual int GetRequestHashCode() {
            return 0;
        }

        // This member function allows us to build a linked list of equivalent work items.
        internal void AddEquivalentWorkItem(WorkItem workItem) {
            // Inserts right after this item, not at the end. Queuing A, then adding B and C as its
            // equivalents, gives the chain A, C, B.
            workItem.linkedWorkItem = linkedWorkItem;
            linkedWorkItem = workItem;
        }

        internal WorkItem NextEquivalentWorkItem() {
            return linkedWorkItem;
        }

        public MgtiAsyncResult AsyncResult {
            get {
                return _asyncResult;
            }
        }

        public AsyncCallback Callback {
            get {
                return _callback;
            }
        }

        /// <summary>
        /// Needs to be extended to implement work needed for this item.
        /// </summary>
        public abstract void DoWork();

        /// <summary>
        /// Turns a status returned by the client management API into the exception that
        /// describes it, and reports it to the local host availability monitor.
        /// </summary>
        /// <param name="status">The status returned by the client management API.</param>
        /// <returns>null on success, else the exception to throw.</returns>
        protected Exception TranslateStatus(int status)
        {
            Exception retVal = null;

            // Reported before the OK check, so the monitor hears of successes as well as failures.
            StateChangeServices.Instance.UpdateLocalHostStatus(status);
            if (status == (int)StateServerErrors.OK)
                return retVal;

            // OK has already returned. Values from 0 up to ERR_BR_CANT_INIT are parameter errors,
            // and ERR_BR_CANT_INIT and above are backup/restore errors. Everything else is read as
            // a StateServerErrors code.
            if (status >= 0 && status < (int)BackRestErrorValues.ERR_BR_CANT_INIT)
            {
                retVal = new CliMgtParameterException((BadParameterErrorValues)status);
            }
            else if (status >= (int)BackRestErrorValues.ERR_BR_CANT_INIT)
            {
                switch ((BackRestErrorValues)status)
                {
                    case BackRestErrorValues.ERR_BR_CANT_INIT:
                        retVal = new ClientManagementException(StringResources.ERR_BACKREST_CANT_INIT);
                        break;
                    case BackRestErrorValues.ERR_BR_CANT_ACCESS:
                        retVal = new ClientManagementException(StringResources.ERR_BACKREST_CANT_ACCESS);
                        break;
                    case BackRestErrorValues.ERR_BR_LOW_STORE_MEM:
                        retVal = new ClientManagementException(StringResources.ERR_BACKREST_LOW_MEM);
                        break;
                    case BackRestErrorValues.ERR_BR_NOT_LICENSED:
                        retVal = new ClientManagementException(StringResources.ERR_BACKREST_NOT_LICENSED);
                        break;
                    case BackRestErrorValues.ERR_BR_INTERNAL_ERROR:
                        retVal = new ClientManagementException(StringResources.ERR_BACKREST_INTERNAL_ERROR);
                        break;
                    case BackRestErrorValues.ERR_BR_IN_PROGRESS:
                        retVal = new ClientManagementException(StringResources.ERR_BACKREST_IN_PROGRESS);
                        break;
                    case BackRestErrorValues.ERR_BR_DIRECTORY:
                        retVal = new ClientManagementException(StringResources.ERR_INVALID_BR_PATH);
                        break;
                    default:
                        // The resource key is the member's name; a value with no member gives its
                        // digits instead.
                        retVal = new ClientManagementException(StringResources.GetString(((BackRestErrorValues)status).ToString()));
                        break;
                }
            }
            else
            {
                switch ((StateServerErrors)status)
                {
                    case StateServerErrors.LOCAL_ONLY:
                        retVal = new GeoServerNotLicensedException(StringResources.ERR_LOCAL_ONLY);
                        break;
                    case StateServerErrors.NOT_FOUND:
                        retVal = new RemoteStoreNotFoundException(StringResources.ERR_REMOTE_STORE_NOT_FOUND);
                        break;
                    case StateServerErrors.CANT_REMOVE:
                        retVal = new ClientManagementException(StringResources.ERR_CANT_REMOVE_GATEWAY);
                        break;
                    case StateServerErrors.CANT_OPEN:
                        retVal = new ClientManagementException(StringResources.ERR_CANT_CONNECT_LOCAL);
                        break;
                    default:
                        retVal = new ClientManagementException(StringResources.ERR_UnexpectedCliMgtReturnCode + ": " + (StateServerErrors)status);
                        break;
                }
            }
            return retVal;
        }

        /// <summary>
        /// Turns a status returned by the client management API for a request on a host into
        /// the exception that describes it.
        /// </summary>
        /// <param name="hostId">The host the request was sent to.</param>
        /// <param name="status">The status returned by the client management API.</param>
        /// <returns>null on success, else the exception to throw.</returns>
        protected Exception TranslateStatus(uint hostId, int status)
        {
            // Called first so the host status monitor is still updated. Only the exception for
            // NOT_FOUND is then replaced with one that names the host's address.
            Exception retVal = TranslateStatus(status);

            if (status == (int)StateServerErrors.NOT_FOUND)
            {
                retVal = new ClientManagementException(StringResources.ERR_BAD_HOST_ID + ": " + Utility.IPAddressFromUInt(hostId));
            }
            return retVal;
        }
    }
}
