/*
 * Keeps one unsigned row as both its raw value and a MonitoringAlarms flag set, and refreshes both
 * on each change.
 */
using Valbetra.Dornezo.Configurator.ViewModels;
using Valbetra.Dornezo.Rtdb;

namespace Valbetra.Dornezo.Configurator.Models
{
    public class MonitoringAlarmRtdbDataHandler : RtdbDataHandler
    {
        public MonitoringAlarms Alarms { get; private set; }
        public uint Value { get; private set; }

        public MonitoringAlarmRtdbDataHandler(UIntRtdbRow row)
            : base(row)
        { }

        /// <summary>
        /// True only if every bit of alarm is set in Alarms. With Alarms 0b0110, checking 0b0100
        /// gives true and 0b0101 gives false. The zero flag always gives true.
        /// </summary>
        public bool Check(MonitoringAlarms alarm)
        {
            return (Alarms & alarm) == alarm;
        }

        protected override object GetValue()
        {
            return Value;
        }

        protected override void OnChanged(IRtdbRow sender)
        {
            Value = ((UIntRtdbRow)sender).Data;
            Alarms = (MonitoringAlarms)(int)Value;
            base.OnChanged(sender);
        }
    }
}
