/*
 * Groups tunable network settings into small public structs, each with an internal defaults
 * loader: queue capacities, sending frequency and wait, consecutive-failure limits, table-size
 * alert limits and debug flags. CNetSetting holds one of each plus an MTUSetting, and its
 * SetDefault fills every group through its loader.
 */
namespace EVLETIX.Net.Core
{
    public struct CThresholds
    {
        public int SenderQueTableInitialCapacity;
        public int ReceiverQueTableInitialCapacity;
        public int MessengerQueTableInitialCapacity;
        /// <summary>
        /// Sets only the sender and messenger capacities, both to 128.
        /// </summary>
        internal void m_LoadDefault()
        {
            this.SenderQueTableInitialCapacity = 128;
            this.MessengerQueTableInitialCapacity = 128;
        }
    }

    public struct CFrequencies
    {
        public int SendingFrequency;
        public int CriticalSendMaxWait;
        internal void m_LoadDefault()
        {
            this.SendingFrequency = 64;
            this.CriticalSendMaxWait = 60000;
        }
    }

    public struct CMaxFailsAlert
    {
        public int MaxSenderMngrContinuesFailsCount;
        public int MaxReceiverMngrContinuesFailsCount;
        public int MaxGarbageMessageContinuesFailsCount;
        /// <summary>
        /// The garbage-message limit defaults to 16, twice the sender and receiver limits of 8.
        /// </summary>
        internal void m_LoadDefault()
        {
            this.MaxSenderMngrContinuesFailsCount = 8;
            this.MaxReceiverMngrContinuesFailsCount = 8;
            this.MaxGarbageMessageContinuesFailsCount = 16;
        }
    }

    public struct CTableSizeOverrunAlerts
    {
        public int MaxSenderTableSizeOverrunAlert;
        public int MaxReceiverTableSizeOverrunAlert;
        public int MaxMessageTableSizeOverrunAlert;
        internal void m_LoadDefault()
        {
            this.MaxSenderTableSizeOverrunAlert = 128;
            this.MaxReceiverTableSizeOverrunAlert = 64;
            this.MaxMessageTableSizeOverrunAlert = 64;
        }
    }

    public struct CDebugLogger
    {
        public bool ShowSendPacket;
        public bool ShowReceivePacket;
        public bool ShowMessagePacket;
        internal void m_LoadDefault()
        {
            this.ShowSendPacket = false;
            this.ShowReceivePacket = false;
            this.ShowMessagePacket = false;
        }
    }

    public struct CNetSetting
    {
        public CThresholds Thresholds;
        public CFrequencies Frequencies;
        public CTableSizeOverrunAlerts TableSizeAlerts;
        public CMaxFailsAlert FailsAlert;
        public CDebugLogger DebugLogger;
        public MTUSetting MTUSetting;
        /// <summary>
        /// Each loader is called on a field of this struct, so it writes to that field directly.
        /// Calling SetDefault on a copy, such as one returned by a property, leaves the original
        /// unchanged.
        /// </summary>
        public void SetDefault()
        {
            this.Frequencies.m_LoadDefault();
            this.Thresholds.m_LoadDefault();
            this.TableSizeAlerts.m_LoadDefault();
            this.FailsAlert.m_LoadDefault();
            this.DebugLogger.m_LoadDefault();
            this.MTUSetting._Z_SetDefault();
        }
    }
}
