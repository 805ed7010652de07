/*
 * Defines managed mirrors of native structures passed through platform invoke for store, host,
 * remote store, gateway and backup/restore data. Every struct uses sequential layout with
 * CharSet.Auto, so fields are marshaled in declaration order and string fields as ANSI or Unicode
 * according to the platform. Changing the order, type or number of fields shifts every later
 * offset the native side reads. Store holds an MGTI_STOR_INFO, HostDescription wraps an
 * MGTI_HOST_STAT, and MGTI_REM_STORE_INFO embeds an array of MGTI_GATEWAY_DESCR.
 */
using System;
using System.Runtime.InteropServices;

namespace Sydavan.ClientMgt
{
    /// <summary>
    /// All the integer fields here are UInt32, so enum values such as BackRestAppIdType codes need
    /// an explicit cast to UInt32 before they are stored.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    public struct CLIMGT_BR_ARGS
    {
        public UInt32 operationType;
        public UInt32 appIdType;
        public UInt32 StartTime;
        public UInt32 StopTime;
        public UInt32 backupPollInterval;
        public UInt32 restorePollInterval;
        public UInt32 backupFileCount;
        public UInt32 overwriteOk;
        public UInt32 deleteObjects;
        /// <summary>
        /// The three strings sit between the UInt32 fields and the trailing UInt64, so their
        /// position in this order is part of the layout the native side reads.
        /// </summary>
        public string path;
        public string backupId;
        public string appName;
        /// <summary>
        /// maxFileSize is the only 64-bit field, so sequential layout may pad it to an 8-byte
        /// boundary after the preceding members.
        /// </summary>
        public UInt64 maxFileSize;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    public struct MGTI_REM_STORE_INFO
    {
        public string configFilename;
        public UInt32 numHosts;
        public UInt32 managementPort;
        public UInt32 autoStart;
        public UInt32 numGateways;
        public MGTI_GATEWAY_DESCR[] gateways;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    public struct MGTI_REM_STORE_STATS
    {
        public UInt32 totalThreads;
        public UInt32 totalConnections;
        public UInt32 totalSessions;
        public UInt32 totalGetsRemote;
        public UInt32 tcpGetsRemote;
        public UInt32 ipmcGetsRemote;
        public UInt32 tcpPutsRemote;
        public UInt32 ipmcPutsRemote;
        public UInt32 getsLocal;
        public UInt32 putsLocal;
        public UInt32 status;
        public UInt32 syncing;
        public UInt32 requestRate;
        public UInt32 activeGateways;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    public struct MGTI_GATEWAY_DESCR
    {
        public string gatewayName;
        public string subnetMask;
        public UInt32 svrPort;

    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    public struct CLIMGT_BR_POLL_RESULTS
    {
        public UInt32 status;
        public UInt32 lastOperation;
        public UInt32 lastResult;
    }

    /// <summary>
    /// HostDescription wraps this struct as its mgti_wrapper field.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    public struct MGTI_HOST_STAT
    {
        public UInt32 host_id;
        public UInt32 status;
        public UInt32 isLocal;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    public struct MGTI_HOST_INFO
    {
        public UInt32 host_id;
        public UInt32[] interfaces;
        public UInt32 netInterface;
        public UInt32 subnetMask;
        public UInt32 multicastIP;
        public UInt32 serverPort;
        public UInt32 managementPort;
        public UInt32 interconnectPort;
        public UInt32 gatewayAddress;
        public UInt32 gatewayPort;
        public string licenseKey;
        public UInt32 maxStoreMemory;
        public UInt32 autoJoin;
        public UInt32 maintenanceExpirationDate;
        public UInt32 licenseExpirationDate;
        public UInt32 licensedVersion;
        public UInt32 maxLicensedHost;
        public UInt32 maxLicensedRemCli;
        public UInt32 geoServerLicensed;
        public UInt32 largeMultiProcLicensed;
        public UInt32 gridComputingLicensed;
        public UInt32 serverVersion;
        public UInt32 managementPackEnabled;
        public UInt32 objectCount;
        public UInt32 objectMemoryKBytes;
        public UInt32 createsPerSecond;
        public UInt32 readsPerSecond;
        public UInt32 updatesPerSecond;
        public UInt32 deletesPerSecond;
    }

    /// <summary>
    /// Store keeps one of these in its storeInfo field.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    public struct MGTI_STOR_INFO
    {
        public UInt32 status;
        public UInt32 objectCount;
        /// <summary>
        /// Store.ObjectMemoryMegabytes turns a kilobyte count into whole megabytes by rounding up.
        /// For example, 1025 KB gives Math.Ceiling(1025 / 1024.0) = Math.Ceiling(1.0009) = 2 MB,
        /// and 0 KB gives 0.
        /// </summary>
        public UInt32 objectMemoryKBytes;
        public UInt32 partitionCount;
        public UInt32 createsPerSecond;
        public UInt32 readsPerSecond;
        public UInt32 updatesPerSecond;
        public UInt32 deletesPerSecond;
        public UInt32 activeHostCount;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    public struct MGTI_CLI_INFO
    {
        public UInt32 numRemStores;
        public string[] remStoreNames;
    }
}
