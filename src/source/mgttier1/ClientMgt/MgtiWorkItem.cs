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

        internal virtual bool IsEquivalentRequest(object workItem) {
            bool result = false;
            // For the benefit of classes that extend this class
            return result;
        }

        internal virtual int GetRequestHashCode() {
            int hashCode = 0;
            return hashCode;
        }

        // This member function allows us to build a linked list of equivalent work items.
        internal void AddEquivalentWorkItem(WorkItem workItem) {
            workItem.linkedWorkItem = linkedWorkItem;
            linkedWorkItem = workItem;
        }

        internal WorkItem NextEquivalentWorkItem() {
            WorkItem workItem = linkedWorkItem;
            return workItem;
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
    }
}
