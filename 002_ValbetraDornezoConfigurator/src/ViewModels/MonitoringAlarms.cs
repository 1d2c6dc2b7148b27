/*
 * Monitoring alarms as bit flags, each a single power of two, so several alarms combine in one
 * value; for example, T1Error | T2Error | RHError gives 1 + 2 + 16 = 19.
 */
using System;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    [Flags]
    public enum MonitoringAlarms
    {
        ExtractFanError = 32,
        SupplyFanError = 64,
        BypassDamperError = 32768,
        T1Error = 1,
        T2Error = 2,
        T3Error = 4,
        T4Error = 8,
        T5Error = 4096,
        RHError = 16,
        T1TooSmall = 512,
        T2TooSmall = 256,
        T1_2_3_4Fire = 128,
        T5Fire = 8192,
        HighWaterLevel = 1024,
        FPCDumperAlarm = 2048,
    }
}
