/*
 * Declares the shared enums, event delegate types and a host wrapper struct for client management.
 * Store casts Commands members to uint when it sends host commands. HostDescription carries a host
 * status record from the interop structs.
 */
namespace Sydavan.ClientMgt
{
    public enum BackRestAppIdType
    {
        All = 0,
        Default = 1,
        UseAppName = 2
    }

    /// <summary>
    /// The backup and restore delegates have the same shape. Each passes the BackupRestore instance
    /// that raised the event.
    /// </summary>
    public delegate void BackRestChangedEventHandler(BackupRestore backrest);

    public delegate void BackRestCompleteEventHandler(BackupRestore backrest);

    /// <summary>
    /// Codes are explicit and not contiguous, so a code cannot be inferred from its position.
    /// Changing a number changes which name a raw code maps to.
    /// </summary>
    public enum BackRestErrorValues
    {
        ERR_BR_CANT_INIT = 50,
        ERR_BR_BAD_ARG_APP_ID = 52,
        ERR_BR_BAD_ARG_BOOL = 53,
        ERR_BR_BAD_ARG_NULL = 55,
        ERR_BR_CANT_ACCESS = 57,
        ERR_BR_LOW_STORE_MEM = 58,
        ERR_BR_LOW_LOCAL_MEM = 59,
        ERR_BR_NOT_LICENSED = 60,
        ERR_BR_INTERNAL_ERROR = 61,
        ERR_BR_TIMEOUT = 62,
        ERR_BR_NOT_READY = 64,
        ERR_BR_IN_PROGRESS = 65,
        ERR_BR_NOT_IN_PROGRESS = 66,
        ERR_BR_DIRECTORY = 67,
        ERR_BR_FILE = 68,
        ERR_BR_BACKUP_FILE_EXISTS = 69,
        ERR_BR_BACKUP_OBJECT = 70,
        ERR_BR_RESTORE_FILES = 71,
        ERR_BR_BAD_ARG_DIR_PATH = 73,
        ERR_BR_BAD_ARG_FILE_ID = 74,
        ERR_BR_BAD_ARG_WRONG_OP = 75
    }

    public enum BackRestResult
    {
        Ok = 0,
        Cancelled = 1,
        Error = 2
    }

    /// <summary>
    /// Numbering starts at 1, so default(BackRestStatus) is 0 and matches no named member.
    /// </summary>
    public enum BackRestStatus
    {
        Inactive = 1,
        Backup = 2,
        Restore = 3
    }

    public enum BadParameterErrorValues
    {
        ERR_VAL_NULL = 0,
        ERR_VAL_BAD_HOST_ID = 1,
        ERR_VAL_BAD_SUBNET_MASK = 2,
        ERR_VAL_BAD_DISC_ID = 3,
        ERR_VAL_BAD_SVR_PORT = 4,
        ERR_VAL_BAD_DISC_PORT = 5,
        ERR_VAL_BAD_LIC_KEY = 6,
        ERR_VAL_BAD_STORE_WT = 7,
        ERR_VAL_BAD_AUTO_JOIN = 8,
        ERR_VAL_SAME_PORTS = 9,
        ERR_VAL_NULL_HOST_SUBNET = 10,
        ERR_VAL_NO_SUBNET_FOUND = 11,
        ERR_VAL_BAD_NET_INTERFACE = 12,
        ERR_JOIN_BAD_LIC_KEY = 14,
        /// <summary>
        /// ERR_CMD_MIN shares 14 with ERR_JOIN_BAD_LIC_KEY, and ERR_CMD_MAX shares 25 with
        /// ERR_REMSTORE_NOT_ACTIVE, bracketing codes 14 through 25. Because the values are shared,
        /// Enum.ToString on 14 or 25 may return either name.
        /// </summary>
        ERR_CMD_MIN = 14,
        ERR_JOIN_BAD_PARAMS = 15,
        ERR_JOIN_MAX_ACTIVE = 16,
        ERR_JOIN_NOT_INACTIVE = 17,
        ERR_JOIN_BUSY = 18,
        ERR_LEAVE_NOT_ACTIVE = 19,
        ERR_LEAVE_BUSY = 20,
        ERR_STORE_NOT_ACTIVE = 21,
        ERR_TEST_FAILED = 22,
        ERR_TEST_NOT_STARTED = 23,
        ERR_IN_PROGRESS = 24,
        ERR_REMSTORE_NOT_ACTIVE = 25,
        ERR_CMD_MAX = 25,
        ERR_VAL_BAD_MAX_MEM = 26,
        ERR_VAL_BAD_MAX_CACHE = 27,
        ERR_VAL_BAD_NET_PERF_FACTOR = 28,
        ERR_VAL_BAD_MAX_EVENT_TRIES = 29,
        ERR_VAL_BAD_FACTORY_PARAM = 30,
        ERR_VAL_BAD_LRU_THRESHOLD = 31,
        ERR_VAL_BAD_REMSTORE_NAME = 32,
        ERR_VAL_DUP_REMSTORE = 33,
        ERR_VAL_DUP_GATEWAY = 34,
        ERR_VAL_TOO_MANY_REMSTORES = 35,
        ERR_VAL_TOO_MANY_GATEWAYS = 36,
        ERR_VAL_BAD_GWY_PORT = 38,
        ERR_VAL_DUP_GWY_PORT = 39,
        ERR_VAL_BAD_INT_PORT = 47
    }

    internal enum ClientCommand
    {
        START = 1,
        STOP = 2,
        SYNC = 3,
        TEST = 4
    }

    /// <summary>
    /// Store sends these cast to uint, with UInt32.MaxValue as the first argument of
    /// BeginDoCommand. StartAllHosts uses HOST_START, StopAllHosts uses HOST_STOP and
    /// RestartAllHosts uses HOST_RESET.
    /// </summary>
    internal enum Commands
    {
        HOST_START = 1,
        HOST_STOP = 2,
        HOST_RESTART = 3,
        HOST_RESET = 4
    }

    public delegate void HostChangedEventHandler(IHost host);

    internal struct HostDescription
    {
        public MGTI_HOST_STAT mgti_wrapper;
    }
}
