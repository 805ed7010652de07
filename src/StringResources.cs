/*
 * Looks up localized text by key from the assembly's embedded string table. One ResourceManager is
 * made on first use and kept in a static field. GetString passes a key straight to it, and each
 * static property returns the entry whose key is spelled exactly like the property name. The
 * exception and work item code build their messages from these properties. They also call
 * GetString with keys built at run time from enum names, so those names must exist as keys too.
 */
using System.Resources;

namespace Sydavan.ClientMgt
{
    /// <summary>
    /// Describes the resources for string table(s) of the ClientMgt namespace.
    /// </summary>
    /// <remarks>
    /// Only defined so ERR_xxx constants may be programatically 
    /// referenced.
    /// </remarks>
    internal class StringResources
    {
        /// <summary>
        /// Stays null until the ResourceManager getter first runs; after that it holds the one
        /// manager every lookup in this class uses.
        /// </summary>
        private static ResourceManager _resMgr = null;

        static private ResourceManager ResourceManager
        {
            get
            {
                ResourceManager temp = null;
                // The first test skips the lock on every call after creation. The second test,
                // made under the lock on the type object, stops two threads that both saw null
                // from each making its own manager, so only one instance is stored.
                if(_resMgr == null)
                {
                    lock (typeof(StringResources))
                    {
                        if(_resMgr == null)
                        {
                            // The base name must match the embedded resource's manifest name in
                            // the assembly that holds this class. Lookups use the current UI
                            // culture and fall back to the neutral resources, so a renamed or
                            // moved resource file fails at the first lookup, not when the manager
                            // is built.
                            temp = new ResourceManager("ClientMgt.StringResources", typeof(StringResources).Assembly);
                            _resMgr = temp;
                        }
                    }
                }
                return _resMgr;
            }
        }

        /// <summary>
        /// Keys are matched case-sensitively against the table for the current UI culture. A key
        /// absent from the table yields null rather than an exception, and a null key throws
        /// ArgumentNullException. Callers that concatenate the result, as CliMgtParameterException
        /// does with its _TEXT key, get an empty piece of text in the message when the key is
        /// missing.
        /// </summary>
        public static string GetString(string resourceName)
        {
            return ResourceManager.GetString(resourceName);
        }

		/// <summary>
		/// Each property below wraps one GetString call with a literal key equal to its own name.
		/// Renaming a property leaves its lookup unchanged, but any edit to the literal must be
		/// matched by the same key in the resource file.
		/// </summary>
		public static string ERR_BAD_DATE
		{
			get
			{
				return GetString("ERR_BAD_DATE");
			}
		}
    
		/// <summary>
		/// When the status is NOT_FOUND, the host-id overload of TranslateStatus appends ": " and
		/// the address built from the host id to this text.
		/// </summary>
		public static string ERR_BAD_HOST_ID
		{
			get
			{
				return GetString("ERR_BAD_HOST_ID");
			}
		}
    
		public static string ERR_BAD_HOSTINFO_ARG
		{
			get
			{
				return GetString("ERR_BAD_HOSTINFO_ARG");
			}
		}
    
		/// <summary>
		/// TranslateStatus reports the CANT_OPEN status with this text rather than with
		/// ERR_CANT_OPEN.
		/// </summary>
		public static string ERR_CANT_CONNECT_LOCAL 
		{
			get
			{
				return GetString("ERR_CANT_CONNECT_LOCAL");
			}
		}
        
		public static string ERR_CANT_CONNECT_REMOTE 
		{
			get
			{
				return GetString("ERR_CANT_CONNECT_REMOTE");
			}
		}
		
		public static string ERR_CANT_CONNECT_REMOTE_IP 
		{
			get
			{
				return GetString("ERR_CANT_CONNECT_REMOTE_IP");
			}
		}
		
		public static string ERR_CANT_CREATE
		{
			get
			{
				return GetString("ERR_CANT_CREATE");
			}
		}
    
		public static string ERR_CANT_OPEN
		{
			get
			{
				return GetString("ERR_CANT_OPEN");
			}
		}
    
		public static string ERR_COMMAND_IN_PROGRESS
		{
			get
			{
				return GetString("ERR_COMMAND_IN_PROGRESS");
			}
		}
    
		public static string ERR_COULDNT_SAVE
		{
			get
			{
				return GetString("ERR_COULDNT_SAVE");
			}
		}
    
		public static string ERR_DUPLICATE_GATEWAY
		{
			get
			{
				return GetString("ERR_DUPLICATE_GATEWAY");
			}
		}
    
		public static string ERR_DUPLICATE_REMOTE_STORE_NAME 
		{
			get
			{
				return GetString("ERR_DUPLICATE_REMOTE_STORE_NAME");
			}
		}

		public static string ERR_GATEWAY_ALREADY_EXISTS
		{
			get
			{
				return GetString("ERR_GATEWAY_ALREADY_EXISTS");
			}
		}
    
		public static string ERR_HOST_ALREADY_ACTIVE_OR_JOINING
		{
			get
			{
				return GetString("ERR_HOST_ALREADY_ACTIVE_OR_JOINING");
			}
		}
    
		public static string ERR_HOST_ALREADY_INACTIVE_OR_LEAVING
		{
			get
			{
				return GetString("ERR_HOST_ALREADY_INACTIVE_OR_LEAVING");
			}
		}
    
		public static string ERR_HOST_NOT_ACTIVE
		{
			get
			{
				return GetString("ERR_HOST_NOT_ACTIVE");
			}
		}
    
		public static string ERR_HOST_NOT_INACTIVE
		{
			get
			{
				return GetString("ERR_HOST_NOT_INACTIVE");
			}
		}
    
		/// <summary>
		/// Mixed case in this key is significant: the lookup is case-sensitive, so the resource
		/// entry must be spelled ERR_HostNotWritable exactly, not in the upper case used by most
		/// neighbors.
		/// </summary>
		public static string ERR_HostNotWritable
		{
			get
			{
				return GetString("ERR_HostNotWritable");
			}
		}
    
		public static string ERR_INVALID_AUTOJOIN_PARAMETER
		{
			get
			{
				return GetString("ERR_INVALID_AUTOJOIN_PARAMETER");
			}
		}
    
		public static string ERR_INVALID_FACTORY_PARAM_PARAMETER
		{
			get
			{
				return GetString("ERR_INVALID_FACTORY_PARAM_PARAMETER");
			}
		}
    
		/// <summary>
		/// CliMgtParameterException begins every message with this text, then adds the enum
		/// member's name and the entry found under that name plus _TEXT. For a member named P, the
		/// message is this text, then ": P - ", then the text stored under P_TEXT. Each
		/// BadParameterErrorValues member therefore needs its own _TEXT entry in the resource file.
		/// </summary>
		public static string ERR_INVALID_HOST_PARAMETERS
		{
			get
			{
				return GetString("ERR_INVALID_HOST_PARAMETERS");
			}
		}
    
		public static string ERR_INVALID_IP_ADDRESS
		{
			get
			{
				return GetString("ERR_INVALID_IP_ADDRESS");
			}
		}
    
		public static string ERR_INVALID_LICENSE_KEY
		{
			get
			{
				return GetString("ERR_INVALID_LICENSE_KEY");
			}
		}
    
		public static string ERR_INVALID_LRU_THRESHOLD_PARAMETER
		{
			get
			{
				return GetString("ERR_INVALID_LRU_THRESHOLD_PARAMETER");
			}
		}
    
		public static string ERR_INVALID_MAX_CACHE_PARAMETER
		{
			get
			{
				return GetString("ERR_INVALID_MAX_CACHE_PARAMETER");
			}
		}
    
		public static string ERR_INVALID_MAX_EVENT_RETRY_PARAMETER
		{
			get
			{
				return GetString("ERR_INVALID_MAX_EVENT_RETRY_PARAMETER");
			}
		}
    
		public static string ERR_INVALID_MEMORY
		{
			get
			{
				return GetString("ERR_INVALID_MEMORY");
			}
		}
    
		public static string ERR_INVALID_NET_PERF_FACTOR_PARAMETER
		{
			get
			{
				return GetString("ERR_INVALID_NET_PERF_FACTOR_PARAMETER");
			}
		}
    
		public static string ERR_INVALID_PORT
		{
			get
			{
				return GetString("ERR_INVALID_PORT");
			}
		}
    
		public static string ERR_INVALID_REMOTE_STORE_NAME 
		{
			get
			{
				return GetString("ERR_INVALID_REMOTE_STORE_NAME");
			}
		}
    
		public static string ERR_INVALID_STORE_WEIGHT
		{
			get
			{
				return GetString("ERR_INVALID_STORE_WEIGHT");
			}
		}
    
		public static string ERR_INVALID_SUBNET
		{
			get
			{
				return GetString("ERR_INVALID_SUBNET");
			}
		}
    
		public static string ERR_IpAddressNotDefinedForHost
		{
			get
			{
				return GetString("ERR_IpAddressNotDefinedForHost");
			}
		}
    
		public static string ERR_JOIN_BAD_LIC_KEY
		{
			get
			{
				return GetString("ERR_JOIN_BAD_LIC_KEY");
			}
		}
    
		public static string ERR_JOIN_BAD_PARAMS
		{
			get
			{
				return GetString("ERR_JOIN_BAD_PARAMS");
			}
		}
    
		public static string ERR_JOIN_BUSY
		{
			get
			{
				return GetString("ERR_JOIN_BUSY");
			}
		}
    
		public static string ERR_JOIN_MAX_ACTIVE
		{
			get
			{
				return GetString("ERR_JOIN_MAX_ACTIVE");
			}
		}
    
		public static string ERR_JOIN_NOT_INACTIVE
		{
			get
			{
				return GetString("ERR_JOIN_NOT_INACTIVE");
			}
		}
    
		public static string ERR_LEAVE_BUSY
		{
			get
			{
				return GetString("ERR_LEAVE_BUSY");
			}
		}
    
		public static string ERR_LEAVE_NOT_ACTIVE
		{
			get
			{
				return GetString("ERR_LEAVE_NOT_ACTIVE");
			}
		}
    
		/// <summary>
		/// TranslateStatus maps the LOCAL_ONLY status to a GeoServerNotLicensedException carrying
		/// this text, so callers can catch that type instead of matching on the message.
		/// </summary>
		public static string ERR_LOCAL_ONLY
		{
			get
			{
				return GetString("ERR_LOCAL_ONLY");
			}
		}
    
		public static string ERR_MAX_MEMORY_VALUE
		{
			get
			{
				return GetString("ERR_MAX_MEMORY_VALUE");
			}
		}
    
		public static string ERR_NULL_DATE 
		{
			get
			{
				return GetString("ERR_NULL_DATE");
			}
		}
    
		public static string ERR_NULL_PARAMETER
		{
			get
			{
				return GetString("ERR_NULL_PARAMETER");
			}
		}
    
		public static string ERR_PORTS_MUST_BE_DIFFERENT
		{
			get
			{
				return GetString("ERR_PORTS_MUST_BE_DIFFERENT");
			}
		}
    
		public static string ERR_REMOTE_STORE_ALREADY_EXISTS 
		{
			get
			{
				return GetString("ERR_REMOTE_STORE_ALREADY_EXISTS");
			}
		}
    
		public static string ERR_REMOTE_STORE_NOT_ACTIVE
		{
			get
			{
				return GetString("ERR_REMOTE_STORE_NOT_ACTIVE");
			}
		}
    
		/// <summary>
		/// Used for a NOT_FOUND status only by the TranslateStatus overload without a host id; the
		/// host-id overload replaces that exception with one built from ERR_BAD_HOST_ID.
		/// </summary>
		public static string ERR_REMOTE_STORE_NOT_FOUND
		{
			get
			{
				return GetString("ERR_REMOTE_STORE_NOT_FOUND");
			}
		}
    
		public static string ERR_STORE_NOT_ACTIVE
		{
			get
			{
				return GetString("ERR_STORE_NOT_ACTIVE");
			}
		}
    
		public static string ERR_SUBMASK_ALL_ZEROS
		{
			get
			{
				return GetString("ERR_SUBMASK_ALL_ZEROS");
			}
		}
    
		public static string ERR_TEST_FAILED
		{
			get
			{
				return GetString("ERR_TEST_FAILED");
			}
		}
    
		public static string ERR_TEST_NOT_STARTED
		{
			get
			{
				return GetString("ERR_TEST_NOT_STARTED");
			}
		}
    
		public static string ERR_TOO_MANY_GATEWAYS
		{
			get
			{
				return GetString("ERR_TOO_MANY_GATEWAYS");
			}
		}
    
		public static string ERR_TOO_MANY_HOSTS
		{
			get
			{
				return GetString("ERR_TOO_MANY_HOSTS");
			}
		}
    
		public static string ERR_TOO_MANY_REMOTE_STORES 
		{
			get
			{
				return GetString("ERR_TOO_MANY_REMOTE_STORES");
			}
		}
    
		/// <summary>
		/// This is the fallback text for a status outside both ranges TranslateStatus tests and not
		/// named in its last switch. The status follows ": " as its StateServerErrors member name,
		/// or as its number when the enum has no member for it.
		/// </summary>
		public static string ERR_UnexpectedCliMgtReturnCode
		{
			get
			{
				return GetString("ERR_UnexpectedCliMgtReturnCode");
			}
		}
    
		public static string ERR_UNKNOWN_ERROR
		{
			get
			{
				return GetString("ERR_UNKNOWN_ERROR");
			}
		}
    
		public static string ERR_VAL_BAD_NET_INTERFACE
		{
			get
			{
				return GetString("ERR_VAL_BAD_NET_INTERFACE");
			}
		}
    
		public static string ERR_WRONG_STATE_IP 
		{
			get
			{
				return GetString("ERR_WRONG_STATE_IP");
			}
		}
        
		public static string ERR_DUP_GWY_PORT
		{
			get
			{
				return GetString("ERR_DUP_GWY_PORT");
			}
		}
        
		public static string ERR_BAD_GWY_PORT
		{
			get
			{
				return GetString("ERR_BAD_GWY_PORT");
			}
		}
        
		public static string ERR_CANT_REMOVE_GATEWAY
		{
			get
			{
				return GetString("ERR_CANT_REMOVE_GATEWAY");
			}
		}

		/// <summary>
		/// Shown for the ERR_BR_DIRECTORY status, whose key does not follow the ERR_BACKREST_
		/// pattern used for the other named back-up and restore statuses.
		/// </summary>
		public static string ERR_INVALID_BR_PATH
		{
			get
			{
				return GetString("ERR_INVALID_BR_PATH");
			}
		}
        
		public static string ERR_INVALID_BR_ID
		{
			get
			{
				return GetString("ERR_INVALID_BR_ID");
			}
		}

		public static string INFO_BACKREST_COMPLETE
		{
			get
			{
				return GetString("INFO_BACKREST_COMPLETE");
			}
		}
        
		public static string ERR_BACKREST_BADARGS
		{
			get
			{
				return GetString("ERR_BACKREST_BADARGS");
			}
		}
        
		/// <summary>
		/// TranslateStatus chooses the ERR_BACKREST_ texts for specific BackRestErrorValues
		/// members. Any other status at or above ERR_BR_CANT_INIT is looked up by its enum member
		/// name through GetString rather than through these properties, so for those statuses the
		/// resource key must equal the member name.
		/// </summary>
		public static string ERR_BACKREST_CANT_INIT
		{
			get
			{
				return GetString("ERR_BACKREST_CANT_INIT");
			}
		}
        
		public static string ERR_BACKREST_CANT_OPEN
		{
			get
			{
				return GetString("ERR_BACKREST_CANT_OPEN");
			}
		}
        
		public static string ERR_BACKREST_CANT_ACCESS
		{
			get
			{
				return GetString("ERR_BACKREST_CANT_ACCESS");
			}
		}
        
		public static string ERR_BACKREST_NOT_LICENSED
		{
			get
			{
				return GetString("ERR_BACKREST_NOT_LICENSED");
			}
		}
        
		public static string ERR_BACKREST_INTERNAL_ERROR
		{
			get
			{
				return GetString("ERR_BACKREST_INTERNAL_ERROR");
			}
		}
        
		public static string ERR_BACKREST_IN_PROGRESS
		{
			get
			{
				return GetString("ERR_BACKREST_IN_PROGRESS");
			}
		}
        
		public static string ERR_BACKREST_LOW_MEM
		{
			get
			{
				return GetString("ERR_BACKREST_LOW_MEM");
			}
		}
        
		/// <summary>
		/// TranslateStatus's switch names none of the keys from here to the end. A back-up or
		/// restore status whose enum member name equals one of them reaches its text through the
		/// default case's GetString call.
		/// </summary>
		public static string ERR_BR_BAD_ARG_APP_ID
		{
			get
			{
				return GetString("ERR_BR_BAD_ARG_APP_ID");
			}
		}
        
		public static string ERR_BR_BAD_ARG_BOOL
		{
			get
			{
				return GetString("ERR_BR_BAD_ARG_BOOL");
			}
		}
        
		public static string ERR_BR_BAD_ARG_DIR_PATH
		{
			get
			{
				return GetString("ERR_BR_BAD_ARG_DIR_PATH");
			}
		}
        
		public static string ERR_BR_BAD_ARG_FILE_ID
		{
			get
			{
				return GetString("ERR_BR_BAD_ARG_FILE_ID");
			}
		}
        
		public static string ERR_BR_BAD_ARG_NULL
		{
			get
			{
				return GetString("ERR_BR_BAD_ARG_NULL");
			}
		}
        
		public static string ERR_BR_BAD_ARG_WRONG_OP
		{
			get
			{
				return GetString("ERR_BR_BAD_ARG_WRONG_OP");
			}
		}

		/// <summary>
		/// INFO_ keys share the table with ERR_ keys; the prefix is only part of the key name, and
		/// the lookup treats both alike.
		/// </summary>
		public static string INFO_BACKUP_FAILED
		{
			get
			{
				return GetString("INFO_BACKUP_FAILED");
			}
		}
        
		public static string INFO_RESTORE_FAILED
		{
			get
			{
				return GetString("INFO_RESTORE_FAILED");
			}
		}
        
		public static string ERR_BR_TIMEOUT
		{
			get
			{
				return GetString("ERR_BR_TIMEOUT");
			}
		}
        
		public static string ERR_BR_NOT_READY
		{
			get
			{	
				return GetString("ERR_BR_NOT_READY");
			}
		}
        
		public static string ERR_BR_BACKUP_FILE_EXISTS
		{
			get
			{
				return GetString("ERR_BR_BACKUP_FILE_EXISTS");
			}
		}
        
		public static string ERR_BR_FILE
		{
			get
			{
				return GetString("ERR_BR_FILE");
			}
		}
        
		public static string ERR_BR_BACKUP_OBJECT
		{
			get
			{
				return GetString("ERR_BR_BACKUP_OBJECT");
			}
		}
        
		public static string ERR_BR_RESTORE_FILES
		{
			get
			{
				return GetString("ERR_BR_RESTORE_FILES");
			}
		}
        
		public static string ERR_BR_LOW_LOCAL_MEM
		{
			get
			{
				return GetString("ERR_BR_LOW_LOCAL_MEM");
			}
		}
        
		public static string ERR_BR_RESTORE_OBJECT
		{
			get
			{
				return GetString("ERR_BR_RESTORE_OBJECT");
			}
		}
        
		public static string ERR_BR_NOT_IN_PROGRESS
		{
			get
			{
				return GetString("ERR_BR_NOT_IN_PROGRESS");
			}
		}
	}
}
