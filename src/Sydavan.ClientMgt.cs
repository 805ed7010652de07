using System;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;

namespace Sydavan.ClientMgt
{
    /// <summary>
    /// Delegate called when a remote change occurs to remote store information or statistics
    /// </summary>
    public delegate void RemoteStoreChangedEventHandler(IRemoteStore remoteStore);

    /// <summary>
    /// Delegate called when a change occurs to store status or statistics
    /// </summary>
    public delegate void StoreChangedEventHandler(IStore store);

    /// <summary>
    /// Delegate called when local host availability changes
    /// </summary>
    public delegate void LocalHostAvailabilityChangedHandler(bool isUnavailable);

    /* ----------------- */
    /* RemoteStoreInfo */
    /* ----------------- */
    /// <summary>
    /// Contains the name of remote stores and their wrapped mgti struct
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Ansi)]
    unsafe internal struct RemoteStoreInfo
    {
        /// <summary>
        /// Fields stay in declaration order because of the sequential layout, and with CharSet.Ansi
        /// the name marshals as an ANSI string. Reordering or retyping a field changes the
        /// marshalled layout.
        /// </summary>
        public string name;
        public MGTI_REM_STORE_INFO mgti_wrapper;
    }

    /* ----------------- */
    /* RemoteStoreStats */
    /* ----------------- */
    /// <summary>
    /// Contains the name of remote stores and their wrapped mgti stats struct
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Ansi)]
    unsafe internal struct RemoteStoreStats
    {
        public string name;
        public MGTI_REM_STORE_STATS mgti_wrapper;
    }

    /* -------------------- */
    /* SetHostInfoWorkItem */
    /* -------------------- */
    /// <summary>
    /// Async work item for setting host info (params) on a remote host
    /// </summary>
    internal class SetHostInfoWorkItem : WorkItem
    {
        private uint _host_id;
        private MGTI_HOST_INFO host_info;

        /// <summary>
        /// The struct is copied out of the pointer here, so the caller's memory may be released
        /// before DoWork runs. The pointer must be valid and non-null at construction.
        /// </summary>
        public unsafe SetHostInfoWorkItem(MGTI_HOST_INFO* host_info, AsyncCallback callback, object asyncState)
            : base(callback, asyncState)
        {
            this.host_info = *host_info;
            _host_id = host_info->host_id;
        }

        public override void DoWork()
        {
            int result;
            result = CLIMGT_Interop.Climgt_set_host_info(_host_id, ref host_info);
            Utility.DbgTrace("Climgt_set_host_info({0}); returns {1}", Utility.IPAddressFromUInt(_host_id), (StateServerErrors)result);
            // The status is recorded on AsyncResult.Exception rather than thrown, so it reaches
            // the caller through the async result.
            AsyncResult.Exception = TranslateStatus(_host_id, result);
        }
    }

    /* ------------------------------- */
    /* SetRemoteStoreInfoWorkItem */
    /* ------------------------------- */
    /// <summary>
    /// Async work item for setting remote store info (params) 
    /// </summary>
    internal class SetRemoteStoreInfoWorkItem : WorkItem
    {
        private string storeName;
        private MGTI_REM_STORE_INFO store_info;

        public unsafe SetRemoteStoreInfoWorkItem(string storeName, MGTI_REM_STORE_INFO* store_info, AsyncCallback callback, object asyncState)
            : base(callback, asyncState)
        {
            this.storeName = storeName;
            this.store_info = *store_info;
        }

        public override unsafe void DoWork()
        {
            int result;
            // A local copy is taken because the address of a field of this object could only be
            // taken inside a fixed statement. The native call sees only the copy.
            MGTI_REM_STORE_INFO info = store_info;

            // 2 is the change mode that the trace line names CHANGE_ITEM.
            result = CLIMGT_Interop.Climgt_set_remstore_info(storeName, &info, 2);
            Utility.DbgTrace("Climgt_set_remstore_info({0}, info, CHANGE_ITEM); returns {1}", storeName, result);
            AsyncResult.Exception = TranslateStatus(result);
        }
    }

    /* ---------------------- */
    /* HostStatus enumeration */
    /* ---------------------- */
    /// <summary>
    /// Host operational status enumeration (corresponds to MGT_HOST_STATUS)
    /// </summary>
    public enum HostStatus
    {
        /// <summary>
        /// These values are the native status codes, so renumbering breaks casts of native results.
        /// </summary>
        NotReady = 0x6,
        Isolated = 0x5,
        Leaving = 0x4,
        Active = 0x3,
        Joining = 0x2,
        Inactive = 0x1,
        Unknown = 0x0
    }

    /* ---------------------- */
    /* StoreStatus enumeration */
    /* ---------------------- */
    /// <summary>
    /// Store operational status enumeration (corresponds to MGT_STORE_STATUS)
    /// </summary>
    public enum StoreStatus
    {
        NotReady = 0x4,
        ReadOnly = 0x3,
        Active = 0x2,
        Inactive = 0x1,
        Unknown = 0x0
    }

    /* ---------------------- */
    /* StateServerErrors       */
    /* ---------------------- */
    /// <summary>
    /// State Server Error Return codes (corresponds to MGT_ERR_STATE)
    /// </summary>
    public enum StateServerErrors
    {
        /// <summary>
        /// Each unassigned member is one more than the member above it: LOCAL_ONLY -131 through
        /// NETWORK -121, then DELETED -120 through GENERAL -101. Success is OK = 1, and 0 names no
        /// member.
        /// </summary>
        LOCAL_ONLY = -131,
        CANT_REMOVE,
        WOULD_BLOCK,
        WONT_FIT,
        TOO_MANY,
        TIMEOUT,
        READ_ONLY,
        NOT_READY,
        NOT_INITIALIZED,
        NOT_FOUND,
        NETWORK,
        /// <summary>
        /// The explicit -120 equals the implicit sequence. Inserting a member above it would make
        /// NETWORK -120 as well and shift the codes in between.
        /// </summary>
        DELETED = -120,
        CANT_WRITE,
        CANT_READ,
        CANT_OPEN,
        CANT_INITIALIZE,
        CANT_CREATE,
        CANT_COMPLETE,
        CANT_ALLOCATE,
        CANT_ACCESS,
        BUSY,
        BAD_VALUE,
        BAD_TYPE,
        BAD_SYNTAX,
        BAD_STATE,
        BAD_HANDLE,
        BAD_FORMAT,
        BAD_ARGS,
        ALREADY_EXISTS,
        ABORTED,
        GENERAL,
        OK = 1,
    }

    /* ---------------------- */
    /* TestStroreErrValues   */
    /* ---------------------- */
    /// <summary>
    /// Test Store Error Values
    /// </summary>
    public enum TestStoreErrorValues
    {
        ERR_IN_PROGRESS = 24,
        ERR_TEST_NOT_STARTED = 23,
        ERR_TEST_FAILED = 22,
        ERR_STORE_NOT_ACTIVE = 21,
    }

    /// <summary>
    /// Triggers the management package to update its monitor status
    /// </summary>
    public interface ICustomEventDispatch
    {
        /// <summary>
        /// FireEvent runs a handler in-line when its target reports InvokeRequired as false.
        /// Otherwise Invoke is called for it from a thread-pool thread.
        /// </summary>
        object Invoke(Delegate method, object[] args);
        bool InvokeRequired { get; }
    }

}
