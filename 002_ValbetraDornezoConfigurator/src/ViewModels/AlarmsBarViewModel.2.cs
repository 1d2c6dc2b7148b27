/*
 * Turns two real-time database values into the alarm bar: a bit mask of monitoring alarms and the
 * code of the last active alarm. SetDepending subscribes to both handlers from the DataManager. It
 * must run before LastAlarm is read or the acknowledge command runs, because both use the
 * last-alarm handler. A mask change rebuilds a '; '-separated text and a collection of AlarmId
 * values for the set bits. A last-alarm change notifies LastAlarm. The acknowledge command raises
 * AcknowledjeLastActiveAlarmRequest with the current raw alarm code for a subscriber to act on.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;
using System.Windows.Input;
using Valbetra.Dornezo.Configurator.Models;
using Valbetra.Dornezo.Rtdb;
using Valbetra.Dornezo.Rtdb.Logs;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using NLog;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    /// <summary>
    /// Модель представлений строки аварий.
    /// </summary>
    public class AlarmsBarViewModel : ViewModelBase, IAlarmsBarViewModel, IRtdbDependent
    {
        #region Атрибуты (поля)

        /// <summary>
        /// RelayCommand exposed as ActiveAcknowledjeCommand. It is created without a CanExecute
        /// condition.
        /// </summary>
        private readonly ICommand aacmd;
        private MonitoringAlarmRtdbDataHandler monitoringAlarmHandler;
        private UIntRtdbDataHandler lastActiveAlarm;
        /// <summary>
        /// Last alarm code that was announced. It starts at 0, so a first notification with value 0
        /// raises nothing.
        /// </summary>
        private uint oldLastAlarmValue;

        /// <summary>
        /// Starts at a value other than 0, so the first mask notification is processed even when
        /// the mask is 0, and the bar is then hidden.
        /// </summary>
        private uint oldAlarmValue = 0x7FFFFFF4;
        private ObservableCollection<AlarmId> listCurrentAlarms = new ObservableCollection<AlarmId>();

        #endregion // поля

        public AlarmsBarViewModel()
        {
            this.aacmd = new RelayCommand(this.DoAckCmd);
        }

        #region Обработка событий

        /// <summary>
        /// Обработчик кнопки Ack. Делает сбросить активного последнего аварийного сигнала.
        /// </summary>
        private void DoAckCmd()
        {
            this.RaiseAcknowledjeLastActiveAlarmRequest();
        }

        #endregion // обработчик событий

        /// <summary>
        /// Текущие активные аварии.
        /// </summary>
        public string CurrentAlarms { get; private set; }

        /// <summary>
        /// Видимость строки активных аварий.
        /// </summary>
        public bool IsAlarmsVibible { get; private set; }

        /// <summary>
        /// Кнопка сброса аварий.
        /// </summary>
        public ICommand ActiveAcknowledjeCommand
        {
            get { return this.aacmd; }
        }

        /// <summary>
        /// Последняя аварии.
        /// </summary>
        public string LastAlarm
        {
            // Casts the raw code to AlarmId and returns the enum name. A code with no named member
            // shows as its number.
            get { return ((AlarmId)this.lastActiveAlarm.Value).ToString(); }
        }

        /// <summary>
        /// Событие запрос на поочередный сброс активной аварии.
        /// </summary>
        public event Action<uint> AcknowledjeLastActiveAlarmRequest;

        private void RaiseAcknowledjeLastActiveAlarmRequest()
        {
            Action<uint> handler = this.AcknowledjeLastActiveAlarmRequest;
            if (handler != null)
            {
                // Passes the raw uint code from the handler, not the AlarmId name shown by
                // LastAlarm.
                handler(this.lastActiveAlarm.Value);
            }
        }

        #region Методы интефейса IRtdbDependent

        public void SetDepending(DataManager dataManager)
        {
            this.monitoringAlarmHandler = dataManager.MonitoringAlarms;
            this.monitoringAlarmHandler.Changed += this.MonitoringAlarmHandlerChanged;

            this.lastActiveAlarm = dataManager.LastActiveAlarm;
            this.lastActiveAlarm.Changed += this.LastAlarmChanged;
        }

        #endregion // методы интерфейса IRtdbDependent

        /// <summary>
        /// Событие изменения последнего аварийного параметра.
        /// </summary>
        private void LastAlarmChanged()
        {
            // Ignores notifications whose code has not changed, so bindings refresh only on a real
            // change.
            if (this.oldLastAlarmValue != this.lastActiveAlarm.Value)
            {
                this.oldLastAlarmValue = this.lastActiveAlarm.Value;
                this.RaisePropertyChanged("LastAlarm");
            }
        }

        /// <summary>
        /// События изменения маски мониториноговых аварий.
        /// </summary>
        private void MonitoringAlarmHandlerChanged()
        {
            // The mask is the same as last time, so there is nothing to rebuild.
            if (this.oldAlarmValue == this.monitoringAlarmHandler.Value)
                return;
            // The list is cleared before the zero check, so it stays empty when the mask is 0.
            this.listCurrentAlarms.Clear();
            this.oldAlarmValue = this.monitoringAlarmHandler.Value;
            // Mask 0 means no monitoring alarm is set. The bar is hidden and the method returns
            // before any text is built.
            if (this.monitoringAlarmHandler.Value == 0)
            {
                this.IsAlarmsVibible = false;
                this.RaisePropertyChanged("IsAlarmsVibible");
                return;
            }

            this.IsAlarmsVibible = true;
            var sb = new StringBuilder();
            // Walks every MonitoringAlarms member in the order Enum.GetValues returns them. Each
            // member that Check reports as set adds its AlarmId name followed by '; '. For
            // example, with only ExtractFanError set the text becomes 'AldExFanError; '.
            foreach (MonitoringAlarms ma in Enum.GetValues(typeof(MonitoringAlarms)))
            {
                if (this.monitoringAlarmHandler.Check(ma))
                {
                    AlarmId alarm = GetAlarmIdByMonitoringAlarm(ma);
                    sb.AppendFormat("{0}; ", alarm);
                    listCurrentAlarms.Add(alarm);
                }
            }

            this.CurrentAlarms = sb.ToString();

            this.RaisePropertyChanged("IsAlarmsVibible");
            this.RaisePropertyChanged("CurrentAlarms");
            RaisePropertyChanged("ListCurrentAlarms");
        }


        public ObservableCollection<AlarmId> ListCurrentAlarms
        {
            get { return listCurrentAlarms; }
            set
            {
                // Replacing the collection changes which instance the mask handler clears and
                // fills from then on.
                listCurrentAlarms = value;
                RaisePropertyChanged("ListCurrentAlarms");
            }
        }

        private static AlarmId GetAlarmIdByMonitoringAlarm(MonitoringAlarms ma)
        {
            // One-to-one mapping from monitoring bit to alarm code. Any member not listed maps to
            // AlarmId.None and would then appear as 'None; '.
            switch (ma)
            {
                case MonitoringAlarms.ExtractFanError:
                    return AlarmId.AldExFanError;
                case MonitoringAlarms.SupplyFanError:
                    return AlarmId.AldSupFanError;
                case MonitoringAlarms.BypassDamperError:
                    return AlarmId.AldBypassError;
                case MonitoringAlarms.T1Error:
                    return AlarmId.AldT1Error;
                case MonitoringAlarms.T2Error:
                    return AlarmId.AldT2Error;
                case MonitoringAlarms.T3Error:
                    return AlarmId.AldT3Error;
                case MonitoringAlarms.T4Error:
                    return AlarmId.AldT4Error;
                case MonitoringAlarms.T5Error:
                    return AlarmId.AldT5Error;
                case MonitoringAlarms.RHError:
                    return AlarmId.AldRHError;
                case MonitoringAlarms.T1TooSmall:
                    return AlarmId.AldT1TooSmall;
                case MonitoringAlarms.T2TooSmall:
                    return AlarmId.AldT2TooSmall;
                case MonitoringAlarms.T1_2_3_4Fire:
                    return AlarmId.AldT1234Fire;
                case MonitoringAlarms.T5Fire:
                    return AlarmId.AldT5Fire;
                case MonitoringAlarms.HighWaterLevel:
                    return AlarmId.AldHighWaterLevel;
                case MonitoringAlarms.FPCDumperAlarm:
                    return AlarmId.AldFireDamper;
            }
            return AlarmId.None;
        }

        public IEnumerable<ParameterNames> GetDependending()
        {
            // Declares AlarmMask as the RTDB parameter this bar depends on.
            return new[] { ParameterNames.AlarmMask };
        }
    }
}
