/*
 * Tracks which alarms are active on the board and which alarm was last active, for an alarm bar.
 * SetDepending takes two handlers from the data manager and subscribes to their Changed events.
 * After that, every change to the monitoring-alarm word rebuilds the list of active AlarmIds, the
 * joined text and the visibility flag. A change to the last-alarm value notifies LastAlarm. The
 * acknowledge command raises a request carrying the raw last-alarm value. SetDepending must run
 * before LastAlarm is read or the command is used, since both use the handler it stores.
 */
using Valbetra.Dornezo.Configurator.Models;
using Valbetra.Dornezo.Rtdb;
using Valbetra.Dornezo.Rtdb.Logs;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;
using System.Windows.Input;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public class AlarmsBarViewModel : ViewModelBase, IAlarmsBarViewModel, IRtdbDependent
    {
        private MonitoringAlarmRtdbDataHandler monitoringAlarmHandler;
        private ObservableCollection<AlarmId> listCurrentAlarms;
        private uint oldLastAlarmValue;
        /// <summary>
        /// The nonzero start value means a first reading of zero passes the change check and hides
        /// the bar.
        /// </summary>
        private uint oldAlarmValue;
        private UIntRtdbDataHandler lastActiveAlarm;

        public AlarmsBarViewModel()
        {
            listCurrentAlarms = new ObservableCollection<AlarmId>();
            oldAlarmValue = 2147483636u;
            ActiveAcknowledjeCommand = new RelayCommand(DoAckCmd);
        }

        public ObservableCollection<AlarmId> ListCurrentAlarms
        {
            get { return listCurrentAlarms; }
            set
            {
                listCurrentAlarms = value;
                RaisePropertyChanged("ListCurrentAlarms");
            }
        }

        public string CurrentAlarms { get; private set; }
        public bool IsAlarmsVibible { get; private set; }

        public ICommand ActiveAcknowledjeCommand { get; private set; }

        public string LastAlarm
        {
            get
            {
                // The raw value is cast to AlarmId, so a value with no named member prints as a
                // number.
                return ((AlarmId)lastActiveAlarm.Value).ToString();
            }
        }

        public event Action<uint> AcknowledjeLastActiveAlarmRequest;

        public void SetDepending(DataManager dataManager)
        {
            monitoringAlarmHandler = dataManager.MonitoringAlarms;
            monitoringAlarmHandler.Changed += MonitoringAlarmHandlerChanged;
            lastActiveAlarm = dataManager.LastActiveAlarm;
            lastActiveAlarm.Changed += LastAlarmChanged;
        }

        public IEnumerable<ParameterNames> GetDependending()
        {
            // Only the monitoring alarm parameter is declared, although the last active alarm
            // handler is also used.
            return new[] { ParameterNames.ParamsWrite_MonitoringAlarm};
        }

        private void DoAckCmd()
        {
            RaiseAcknowledjeLastActiveAlarmRequest();
        }

        /// <summary>
        /// Translates a monitoring flag into the alarm id shown to the user; no flag maps to E13,
        /// and unmapped flags give None.
        /// </summary>
        private static AlarmId GetAlarmIdByMonitoringAlarm(MonitoringAlarms ma)
        {
            switch (ma)
            {
                case MonitoringAlarms.ExtractFanError:
                    return AlarmId.E1;
                case MonitoringAlarms.SupplyFanError:
                    return AlarmId.E2;
                case MonitoringAlarms.BypassDamperError:
                    return AlarmId.E3;
                case MonitoringAlarms.T1Error:
                    return AlarmId.E4;
                case MonitoringAlarms.T2Error:
                    return AlarmId.E5;
                case MonitoringAlarms.T3Error:
                    return AlarmId.E6;
                case MonitoringAlarms.T4Error:
                    return AlarmId.E7;
                case MonitoringAlarms.T5Error:
                    return AlarmId.E8;
                case MonitoringAlarms.RHError:
                    return AlarmId.E9;
                case MonitoringAlarms.T1TooSmall:
                    return AlarmId.E10;
                case MonitoringAlarms.T2TooSmall:
                    return AlarmId.E11;
                case MonitoringAlarms.T1_2_3_4Fire:
                    return AlarmId.E12;
                case MonitoringAlarms.T5Fire:
                    return AlarmId.E14;
                case MonitoringAlarms.HighWaterLevel:
                    return AlarmId.E15;
                case MonitoringAlarms.FPCDumperAlarm:
                    return AlarmId.E16;
                default:
                    return AlarmId.None;
            }
        }

        private void LastAlarmChanged()
        {
            // Notifies only on a real change; oldLastAlarmValue starts at 0, so a first value of 0
            // raises nothing.
            if (oldLastAlarmValue != lastActiveAlarm.Value)
            {
                oldLastAlarmValue = lastActiveAlarm.Value;
                RaisePropertyChanged("LastAlarm");
            }
        }

        private void MonitoringAlarmHandlerChanged()
        {
            // Repeated notifications with the same word are ignored, and the list is not rebuilt.
            if (oldAlarmValue == monitoringAlarmHandler.Value)
            {
                return;
            }

            ListCurrentAlarms.Clear();
            oldAlarmValue = monitoringAlarmHandler.Value;
            // Zero means no alarm: the bar is hidden and the list stays empty.
            if (monitoringAlarmHandler.Value == 0u)
            {
                IsAlarmsVibible = false;
                RaisePropertyChanged("IsAlarmsVibible");
                return;
            }
            IsAlarmsVibible = true;
            var sb = new StringBuilder();
            // Every enum member is tested, in Enum.GetValues order; with ExtractFanError and
            // T1Error set, the text becomes "E1; E4; " and the list becomes [E1, E4].
            foreach (MonitoringAlarms key in Enum.GetValues(typeof(MonitoringAlarms)))
            {
                if (monitoringAlarmHandler.Check(key))
                {
                    AlarmId AID = GetAlarmIdByMonitoringAlarm(key);
                    sb.AppendFormat("{0}; ", AID);
                    this.ListCurrentAlarms.Add(AID);
                }
            }
            CurrentAlarms = sb.ToString();
            RaisePropertyChanged("IsAlarmsVibible");
            RaisePropertyChanged("CurrentAlarms");
            RaisePropertyChanged("ListCurrentAlarms");
        }

        private void RaiseAcknowledjeLastActiveAlarmRequest()
        {
            // Sends the raw last-alarm value, not the AlarmId name shown in LastAlarm.
            var request = AcknowledjeLastActiveAlarmRequest;
            if (request != null)
                request(lastActiveAlarm.Value);
        }

    }
}
