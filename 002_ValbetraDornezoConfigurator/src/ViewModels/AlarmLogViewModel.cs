/*
 * Shows the board's alarm log as a list of entries sorted newest first and turns user actions into
 * events for the owner to handle. UpdateLogData rebuilds the list from an alarm storage. It drops
 * null records, and it drops E9 records unless a setting allows them, then looks up names and
 * descriptions through GetNameAndDescript. Acknowledge raises AcknowledgeSelected with the newest
 * time stamp. It then starts a 5-second timer, and when the timer runs out the base LoadCommand
 * reads the log again. Erase clears the list and raises EraseSelected. A nested citizen registered
 * with the policeman enables or disables erasing by writing IsEraseEnabled.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;
using Valbetra.Dornezo.Configurator.Policy;
using Valbetra.Dornezo.Core;
using Valbetra.Dornezo.Rtdb.Logs;
using GalaSoft.MvvmLight.CommandWpf;
using Unity;
using System.Windows.Threading;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    internal class AlarmLogViewModel : LogManagerViewModel, IAlarmLogViewModel
    {
        /// <summary>
        /// Delay timer between an acknowledge and the re-read of the log; while it runs,
        /// acknowledging is disabled.
        /// </summary>
        private readonly DispatcherTimer _dispatcherTimer;
        private readonly EraseFunctionCitizen _eraseFunctionCitizen;
        /// <summary>
        /// One collection instance for the object's lifetime; it is refilled in place, so bindings
        /// to Entries keep working.
        /// </summary>
        private readonly ObservableCollection<AlarmEntryViewModel> _entrs;
        private bool _isEraseEnabled;

        public AlarmLogViewModel()
            : base(CitizenId.TabAlarm)
        {
            AcknowledgeCommand = new RelayCommand(OnAcknowledge, CanAcknowledge);
            _entrs = new ObservableCollection<AlarmEntryViewModel>();
            EraseCommand = new RelayCommand(OnErase, CanErase);
            _dispatcherTimer = new DispatcherTimer
            {
                Interval = new TimeSpan(0, 0, 5),
                IsEnabled = false
            };
            _dispatcherTimer.Tick += OnTimerForDeferredLogReading;
            // Set before the citizen is created, so it registers while free.
            _isEraseEnabled = true;
            // Holds a reference back to this object and registers itself with the policeman in its
            // constructor.
            _eraseFunctionCitizen = new EraseFunctionCitizen(this);
        }

        public ICommand AcknowledgeCommand { get; }
        public event Action<DateTime> AcknowledgeSelected;
        public IEnumerable<AlarmEntryViewModel> Entries { get { return _entrs; } }
        public ICommand EraseCommand { get; }
        public event Action EraseSelected;

        public bool IsEraseEnabled
        {
            get
            {
                return _isEraseEnabled;
            }
            private set
            {
                _isEraseEnabled = value;
                RaisePropertyChanged("IsEraseEnabled");
            }
        }

        /// <summary>
        /// A null storage gives an empty list, so the shown entries are cleared rather than kept.
        /// </summary>
        public void UpdateLogData(IAlarmStorage storage)
        {
            var items = new List<AlarmEntryViewModel>();
            if (storage != null)
            {
                foreach (var item in storage.Entries)
                {
                    // E9 entries are skipped unless ShowAllAlarmsInLog is set.
                    if (item == null || (item.Id == AlarmId.E9 && !Properties.Settings.Default.ShowAllAlarmsInLog))
                        continue;
                    var id = item.Id;
                    var namedescript = GetNameAndDescript(id);
                    var alarm = new AlarmEntryViewModel
                    {
                        ID = id,
                        TimeStamp = item.TimeStamp,
                        Name = namedescript.Name,
                        Description = namedescript.Description,
                        FullDescription = namedescript.FullDescription,
                        IsHide = !item.Acknowledge
                    };
                    items.Add(alarm);
                }
            }
            // Descending by time stamp: entries at 10:05 and 09:00 show 10:05 first.
            items.Sort((a, b) => b.TimeStamp.CompareTo(a.TimeStamp));
            // The list is filled completely before the collection is cleared and refilled, so a
            // failure in the lookup loop leaves the old entries in place.
            _entrs.Clear();
            foreach (var item in items)
                _entrs.Add(item);
        }

        private bool CanAcknowledge()
        {
            // Disabled while the deferred re-read is pending, so a second acknowledge cannot start
            // before the list is refreshed.
            return CanLoad() && !_dispatcherTimer.IsEnabled;
        }

        private bool CanErase()
        {
            // Erasing is refused while the base reports a read in progress.
            return !IsReading;
        }

        private void OnAcknowledge()
        {
            // MinValue marks "no entries"; with an empty list nothing is started or raised.
            var lastTimeStamp = DateTime.MinValue;
            foreach (var entr in _entrs)
            {
                if (entr.TimeStamp > lastTimeStamp)
                    lastTimeStamp = entr.TimeStamp;
            }
            if (lastTimeStamp != DateTime.MinValue)
            {
                // The timer starts before the event is raised, so CanAcknowledge is already false
                // while subscribers handle it.
                _dispatcherTimer.IsEnabled = true;
                _dispatcherTimer.Start();
                OnAcknowledgeSelected(lastTimeStamp);
            }
        }

        private void OnAcknowledgeSelected(DateTime lastAlarmTimeStamp)
        {
            var selected = AcknowledgeSelected;
            if (selected != null)
                selected(lastAlarmTimeStamp);
        }

        private void OnErase()
        {
            // The local list is cleared first; the erase on the board is left to EraseSelected
            // subscribers.
            _entrs.Clear();
            var selected = EraseSelected;
            if (selected != null)
                selected();
        }

        private void OnTimerForDeferredLogReading(object sender, EventArgs e)
        {
            // таймер вызывает команду Load, для обновления списка
            _dispatcherTimer.Stop();
            // Stopped and disabled so the reload happens once per acknowledge.
            _dispatcherTimer.IsEnabled = false;
            LoadCommand.Execute(null);
        }

        /// <summary>
        /// Display strings for one alarm id: a short name, a description and a fuller description.
        /// </summary>
        public sealed class AlarmFrendlyInfo
        {   
            public readonly string Description;
            public readonly string FullDescription;
            public readonly string Name;

            public AlarmFrendlyInfo(string name, string descr, string fulldescr)
            {
                Name = name;
                Description = descr;
                FullDescription = fulldescr;
            }


            [Localizable(false)]
            public override string ToString()
            {
                // Short form, for example "name - description".
                return string.Format("{0} - {1}", Name, Description);
            }

            public string ToStringRol()
            {
                    // Same shape as ToString but with the fuller description.
                    return string.Format("{0} - {1}", Name, FullDescription);
            }

        }

        /// <summary>
        /// Maps each id to resource strings; some come from ResourcesUniq instead of Resources. For
        /// None, E13 to E16 and any unlisted id, the full description is the same text as the
        /// description.
        /// </summary>
        public static AlarmFrendlyInfo GetNameAndDescript(AlarmId id)
        {
            switch (id)
            {
                case AlarmId.None:
                    return new AlarmFrendlyInfo(Properties.Resources.Alarms_NoneAlarmName, Properties.Resources.Alarms_UnknownDescription, Properties.Resources.Alarms_UnknownDescription);
                case AlarmId.E1:
                    return new AlarmFrendlyInfo(Properties.Resources.Alarms_E1AlarmName, Properties.Resources.Alarms_E1Description, Properties.Resources.Description_Ursache1);
                case AlarmId.E2:
                    return new AlarmFrendlyInfo(Properties.Resources.Alarms_E2AlarmName, Properties.Resources.Alarms_E2Description, Properties.Resources.Description_Ursache2);
                case AlarmId.E3:
                    return new AlarmFrendlyInfo(Properties.Resources.Alarms_E3AlarmName, Properties.ResourcesUniq.Alarms_E3Description, Properties.Resources.Description_Ursache3);
                case AlarmId.E4:
                    return new AlarmFrendlyInfo(Properties.Resources.Alarms_E4AlarmName, Properties.Resources.Alarms_E4Description, Properties.Resources.Description_Ursache4);
                case AlarmId.E5:
                    return new AlarmFrendlyInfo(Properties.Resources.Alarms_E5AlarmName, Properties.Resources.Alarms_E5Description, Properties.Resources.Description_Ursache5);
                case AlarmId.E6:
                    return new AlarmFrendlyInfo(Properties.Resources.Alarms_E6AlarmName, Properties.Resources.Alarms_E6Description, Properties.Resources.Description_Ursache6);
                case AlarmId.E7:
                    return new AlarmFrendlyInfo(Properties.Resources.Alarms_E7AlarmName, Properties.Resources.Alarms_E7Description, Properties.Resources.Description_Ursache7);
                case AlarmId.E8:
                    return new AlarmFrendlyInfo(Properties.Resources.Alarms_E8AlarmName, Properties.Resources.Alarms_E8Description, Properties.Resources.Description_Ursache8);
                case AlarmId.E9:
                    return new AlarmFrendlyInfo(Properties.Resources.Alarms_E9AlarmName, Properties.Resources.Alarms_E9Description, Properties.Resources.Description_Ursache9);
                case AlarmId.E10:
                    return new AlarmFrendlyInfo(Properties.Resources.Alarms_E10AlarmName, Properties.Resources.Alarms_E10Description, Properties.ResourcesUniq.Description_Ursache10);
                case AlarmId.E11:
                    return new AlarmFrendlyInfo(Properties.Resources.Alarms_E11AlarmName, Properties.ResourcesUniq.Alarms_E11Description, Properties.Resources.Description_Ursache11);
                case AlarmId.E12:
                    return new AlarmFrendlyInfo(Properties.Resources.Alarms_E12AlarmName, Properties.Resources.Alarms_E12Description, Properties.Resources.Description_Ursache12);
                case AlarmId.E13:
                    return new AlarmFrendlyInfo(Properties.Resources.Alarms_E13AlarmName, Properties.Resources.Alarms_E13Description, Properties.Resources.Alarms_E13Description);
                case AlarmId.E14:
                    return new AlarmFrendlyInfo(Properties.Resources.Alarms_E14AlarmName, Properties.ResourcesUniq.Alarms_E14Description, Properties.ResourcesUniq.Alarms_E14Description);
                case AlarmId.E15:
                    return new AlarmFrendlyInfo(Properties.ResourcesUniq.Alarms_E15AlarmName, Properties.ResourcesUniq.Alarms_E15Description, Properties.ResourcesUniq.Alarms_E15Description);
                case AlarmId.E16:
                    return new AlarmFrendlyInfo(Properties.Resources.Alarms_E16AlarmName, Properties.Resources.Alarms_E16Description, Properties.Resources.Alarms_E16Description);
                // Any id without a case gets the generic unknown name and description.
                default:
                    return new AlarmFrendlyInfo(Properties.Resources.Alarms_UnknownAlarmName, Properties.Resources.Alarms_UnknownDescription, Properties.Resources.Alarms_UnknownDescription);
            }
        }

        /// <summary>
        /// Adapter that lets the policeman switch the erase function on and off; it keeps no state
        /// of its own apart from IsBusy.
        /// </summary>
        private sealed class EraseFunctionCitizen : ICitizen
        {
            private readonly AlarmLogViewModel _target;

            internal EraseFunctionCitizen(AlarmLogViewModel target)
            {
                _target = target;
                // Resolved from the global container, which must already have an IPoliceman
                // registration when the view model is built.
                var policeman = InstanceManager.Container.Resolve<IPoliceman>();
                policeman.Register(this);
            }

            public void Arrest()
            {
                // Writes through to IsEraseEnabled, which raises its property change for the view.
                IsFree = false;
            }

            public void Release()
            {
                IsFree = true;
            }

            public bool IsFree
            {
                get
                {
                    // Freedom is read back from the owner, so both always agree.
                    return _target.IsEraseEnabled;
                }
                private set
                {
                    _target.IsEraseEnabled = value;
                }
            }

            public bool IsBusy { get; set; }

            public CitizenId Id { get { return CitizenId.AlarmEraseFunction; } }
        }
    }
}
