using System;
using System.Runtime.InteropServices;

namespace Sydavan.ClientMgt
{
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


    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    public struct MGTI_REM_STORE_INFO
    {
        public string configFilename;
        public UInt32 numHosts;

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

    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    public struct MGTI_GATEWAY_DESCR
    {
        public string gatewayName;
        public string subnetMask;
        public UInt32 svrPort;

    }
}
