/*
 * Keeps the settings of four FPC channels for a settings page: which channels are enabled, packed
 * one byte per channel into a 32-bit word, and a weekly or monthly test schedule stored as a
 * weekday and time inside the first week of January 2004. Values arrive from the real-time
 * database through the Changed handlers wired in SetDepending, and go back through GetRtdbData.
 * The load command raises LoadRequestCommand. The synchronization start and finish events toggle
 * IsReading, which disables that command while a read runs. UpdateLogData fills a list of the
 * newest test results, shown as FPCResultTest rows whose state codes map to coloured images.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Valbetra.Dornezo.Configurator.Models;
using GalaSoft.MvvmLight.CommandWpf;
using Unity;
using Valbetra.Dornezo.Core;
using Valbetra.Dornezo.Rtdb;
using Valbetra.Dornezo.Rtdb.Logs;
using Valbetra.Dornezo.Rtdb.Models;
using Valbetra.Dornezo.Configurator.Policy;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    /// <summary>
    /// SetDepending, GetDependending and GetRtdbData all use the same three parameter names, FPC,
    /// FPCMonthTime and FPCMonthTest, so a parameter added to one of them belongs in the other two
    /// as well.
    /// </summary>
    public class FireDumperViewModel : SettingPartViewModel, IRtdbDependent, IRtdbUpdates
    {
        #region Поля
        /// <summary>
        /// Настройки.
        /// </summary>
        private readonly ISystemSettings systemSettings;

        /// <summary>
        /// Enable flags for channels 1 to 4, each mirroring one bit of FPCValue (bits 0, 8, 16 and
        /// 24); the EnaFPC setters keep the flag and the bit in step.
        /// </summary>
        private bool enaFPC1;
        private bool enaFPC2;
        private bool enaFPC3;
        private bool enaFPC4;
        /// <summary>
        /// The month and week flags are opposites: each setter writes the other as its negation,
        /// and the constructor starts with month true and week false.
        /// </summary>
        private bool isFPCMonthTest;
        private bool isFPCWeekTest;
        protected bool IsMonitoring;
        /// <summary>
        /// Per-channel test state, computed in SetStatusFPC from two bits of each channel's byte.
        /// </summary>
        private bool stateFPC1;
        private bool stateFPC2;
        private bool stateFPC3;
        private bool stateFPC4;
        /// <summary>
        /// Weekday as a DayOfWeek number, where 0 is Sunday; the DayOfTest setter also accepts 7
        /// for Sunday.
        /// </summary>
        private int dayOfTest;
        private TimeSpan timeOfTest;
        /// <summary>
        /// Packed channel word in which byte n-1 belongs to channel n. The lowest bit of each byte
        /// is the enable flag, and SetStatusFPC also reads the next bit. Being a plain field, it
        /// raises no change notice by itself.
        /// </summary>
        public UInt32 FPCValue;

        #endregion

        /// <summary>
        /// Создает экземпляр модели представления.
        /// </summary>
        public FireDumperViewModel()
            : base(CitizenId.SettingFireDumper, ResetSettingsAvailable.Allowed)
        {
            enaFPC1 = true;
            enaFPC2 = true;
            enaFPC3 = true;
            enaFPC4 = true;
            // Matches the four enable flags set above: bits 0, 8, 16 and 24 set, which is 0x01 |
            // 0x100 | 0x10000 | 0x1000000.
            FPCValue = 0x01010101;
            isFPCMonthTest = true;
            // CanLoad keeps the command disabled while IsReading is true; the start and finish
            // handlers below change IsReading and make WPF re-query it.
            LoadCommand = new RelayCommand(OnLoad, CanLoad);
            IsReading = false;
            // One object per synchronization event: start sets IsReading, finish clears it, and
            // the progress handler does nothing.
            var loadStartedObject = new InformedObject(ApplicationEventTypes.SynchronizationStarted);
            loadStartedObject.Informed += LoadStartedInformed;
            var loadFinishedObject = new InformedObject(ApplicationEventTypes.SynchronizationFinished);
            loadFinishedObject.Informed += LoadFinishedInformed;
            var loadProgressObject = new InformedObject(ApplicationEventTypes.SynchronizationProgressChanged);
            loadProgressObject.Informed += LoadProgressChangedInformed;
            InformedObjects = new InformedObject[] { loadStartedObject, loadFinishedObject, loadProgressObject };


            // Сервис - настройки.
            systemSettings = InstanceManager.Container.Resolve<ISystemSettings>();
            // Created before OnLoad runs below, because OnLoad clears this collection.
            FPCResultsTests = new ObservableCollection<FPCResultTest>();

            #region Прогружаем параметры в разсылаем

            // Clears the results and raises LoadRequestCommand. Because OnLoad is virtual, an
            // override in a derived class runs here, before that class's own constructor body.
            OnLoad();

            #endregion
        }

        #region Свойства

        /// <summary>
        /// Changing the flag sets or clears bit 0 of FPCValue and leaves the other bits alone; for
        /// example, 0x01010101 set to false becomes 0x01010100.
        /// </summary>
        public bool EnaFPC1
        {
            get
            {
                return enaFPC1;
            }
            set
            {
                if (enaFPC1 != value)
                {
                    enaFPC1 = value;
                    if (enaFPC1)
                    {
                        FPCValue |= 1;
                    }
                    else
                    {
                        FPCValue &= 0xFFFFFFFE;
                    }

                    this.RaisePropertyChanged("EnaFPC1");
                }
            }
        }

        /// <summary>
        /// Same pattern on bit 8: setting ORs in 0x100, and clearing ANDs with its inverse
        /// 0xFFFFFEFF.
        /// </summary>
        public bool EnaFPC2
        {
            get
            {
                return enaFPC2;
            }
            set
            {
                if (enaFPC2 != value)
                {
                    enaFPC2 = value;
                    if (enaFPC2)
                    {
                        FPCValue |= 0x100;
                    }
                    else
                    {
                        FPCValue &= 0xFFFFFEFF;
                    }

                    this.RaisePropertyChanged("EnaFPC2");
                }
            }
        }

        /// <summary>
        /// Same pattern on bit 16, using the mask 0x10000 and its inverse 0xFFFEFFFF.
        /// </summary>
        public bool EnaFPC3
        {
            get
            {
                return enaFPC3;
            }
            set
            {
                if (enaFPC3 != value)
                {
                    enaFPC3 = value;
                    if (enaFPC3)
                    {
                        FPCValue |= 0x10000;
                    }
                    else
                    {
                        FPCValue &= 0xFFFEFFFF;
                    }

                    this.RaisePropertyChanged("EnaFPC3");
                }
            }
        }

        /// <summary>
        /// Same pattern on bit 24; for example, clearing it turns 0x01010101 into 0x00010101.
        /// </summary>
        public bool EnaFPC4
        {
            get
            {
                return enaFPC4;
            }
            set
            {
                if (enaFPC4 != value)
                {
                    enaFPC4 = value;
                    if (enaFPC4)
                    {
                        FPCValue |= 0x1000000;
                    }
                    else
                    {
                        FPCValue &= 0xFEFFFFFF;
                    }

                    this.RaisePropertyChanged("EnaFPC4");
                }
            }
        }

        /// <summary>
        /// Both the month and week setters raise notices for the two names, so the two bound
        /// options behave as a radio pair.
        /// </summary>
        public bool IsFPCMonthTest
        {
            get
            {
                return isFPCMonthTest;
            }
            set
            {
                if (isFPCMonthTest != value)
                {
                    isFPCMonthTest = value;
                    isFPCWeekTest = !isFPCMonthTest;
                    this.RaisePropertyChanged("IsFPCMonthTest");
                    this.RaisePropertyChanged("IsFPCWeekTest");
                }
            }
        }

        /// <summary>
        /// This is the flag stored in the FPCMonthTest parameter, where 1 means the week test is
        /// chosen and 0 the month test.
        /// </summary>
        public bool IsFPCWeekTest
        {
            get
            {
                return isFPCWeekTest;
            }
            set
            {
                if (isFPCWeekTest != value)
                {
                    isFPCWeekTest = value;
                    isFPCMonthTest = !isFPCWeekTest;
                    this.RaisePropertyChanged("IsFPCWeekTest");
                    this.RaisePropertyChanged("IsFPCMonthTest");
                }
            }
        }

        /// <summary>
        /// Получает или задает значение, указывающее, выполняется ли запрос на чтение в модуль.
        /// </summary>
        protected bool IsReading { get; private set; }

        /// <summary>
        /// Получает или задает состояние ФПЦ-1.
        /// </summary>
        public bool StateFPC1
        {
            get
            {
                return stateFPC1;
            }
            set
            {
                // Notifies only on a real change, so SetStatusFPC can assign all four states on
                // every update without redundant notices.
                if (stateFPC1 != value)
                {
                    stateFPC1 = value;
                    this.RaisePropertyChanged("StateFPC1");
                }
            }
        }

        /// <summary>
        /// Получает или задает состояние ФПЦ-2.
        /// </summary>
        public bool StateFPC2
        {
            get
            {
                return stateFPC2;
            }
            set
            {
                if (stateFPC2 != value)
                {
                    stateFPC2 = value;
                    this.RaisePropertyChanged("StateFPC2");
                }
            }
        }

        /// <summary>
        /// Получает или задает состояние ФПЦ-3.
        /// </summary>
        public bool StateFPC3
        {
            get
            {
                return stateFPC3;
            }
            set
            {
                if (stateFPC3 != value)
                {
                    stateFPC3 = value;
                    this.RaisePropertyChanged("StateFPC3");
                }
            }
        }

        /// <summary>
        /// Получает или задает состояние ФПЦ-4.
        /// </summary>
        public bool StateFPC4
        {
            get
            {
                return stateFPC4;
            }
            set
            {
                if (stateFPC4 != value)
                {
                    stateFPC4 = value;
                    this.RaisePropertyChanged("StateFPC4");
                }
            }
        }

        /// <summary>
        /// Получает или задает дату проведения теста.
        /// </summary>
        public DateTime DateOfTest { get; set; }



        /// <summary>
        /// Команда чтения из модуля.
        /// </summary>
        public ICommand LoadCommand { get; }

        /// <summary>
        /// Получает коллекцию объектов, метод InformProgress которых следует вызывать, чтобы сообщить о ходе выполнения задачи.
        /// </summary>
        public IEnumerable<IInformedObject> InformedObjects { get; }

        /// <summary>
        /// Получает или задает день недели проведения теста.
        /// </summary>
        public int DayOfTest
        {
            get
            {
                return dayOfTest;
            }
            set
            {
                if (dayOfTest != value)
                {
                    dayOfTest = value;
                    // Maps the weekday to the day of January 2004 that falls on it, from Thursday
                    // 1 to Wednesday 7, with Sunday arriving as 0 or 7. Any other value leaves day
                    // at 0, and the DateTime constructor below then throws
                    // ArgumentOutOfRangeException.
                    int day = 0;
                    switch (dayOfTest)
                    {
                        case (int)DayOfWeek.Thursday: //Число января 2004 года, приходящееся на тот же день недели.
                            {
                                day = 1;
                                break;
                            }
                        case (int)DayOfWeek.Friday:
                            {
                                day = 2;
                                break;
                            }
                        case (int)DayOfWeek.Saturday:
                            {
                                day = 3;
                                break;
                            }
                        case (int)DayOfWeek.Sunday:
                        case 7:
                            {
                                day = 4;
                                break;
                            }
                        case (int)DayOfWeek.Monday:
                            {
                                day = 5;
                                break;
                            }
                        case (int)DayOfWeek.Tuesday:
                            {
                                day = 6;
                                break;
                            }
                        case (int)DayOfWeek.Wednesday:
                            {
                                day = 7;
                                break;
                            }
                    }

                    // Keeps the stored time of day; for example, Monday with TimeOfTest 10:30
                    // gives 5 January 2004 10:30:00.
                    TimeSpan time = TimeOfTest;
                    DateOfTest = new DateTime(2004, 1, day, time.Hours, time.Minutes, time.Seconds);

                    this.RaisePropertyChanged("DayOfTest");
                }
            }
        }

        /// <summary>
        /// Получает результаты тестов.
        /// </summary>
        public ObservableCollection<FPCResultTest> FPCResultsTests { get; }

        /// <summary>
        /// Shows FPCValue as eight hex digits, such as 0x01010101; only SetStatusFPC raises the
        /// change notice for this name.
        /// </summary>
        public String strFPCValue
        {
            get
            {
                return string.Format("0x{0:X8}", FPCValue);
            }
        }


        /// <summary>
        /// Получает или задает время проведения теста.
        /// </summary>
        public TimeSpan TimeOfTest
        {
            get
            {
                return timeOfTest;
            }
            set
            {
                if (timeOfTest != value)
                {
                    timeOfTest = value;
                    // Keeps the day of month from DateOfTest, so the weekday chosen through
                    // DayOfTest survives a time change; only hours, minutes and seconds are kept.
                    // While DateOfTest still holds its default value, its day is 1, the Thursday.
                    DateOfTest = new DateTime(2004, 1, DateOfTest.Day, timeOfTest.Hours, timeOfTest.Minutes,
                        timeOfTest.Seconds);

                    this.RaisePropertyChanged("TimeOfTest");
                }
            }
        }

        #endregion


        #region Методы


        /// <summary>
        /// Устанавливает объект, от которого зависит данный объект.
        /// </summary>
        /// <param name="dataManager">Менеджер данных.</param>
        public void SetDepending(DataManager dataManager)
        {
            // Each Changed handler pushes the new database value into the view model; the lambdas
            // capture dataManager and read the value when the event fires.
            dataManager.FPC.Changed += () => SetStatusFPC(dataManager.FPC.Value);
            dataManager.FPCMonthTime.Changed += () => SetTimeOfTest(dataManager.FPCMonthTime.Value);
            // The FPCMonthTest parameter is read as the week flag, so true selects the week test,
            // matching what GetRtdbData writes back.
            dataManager.FPCMonthTest.Changed += () => IsFPCWeekTest = dataManager.FPCMonthTest.Value;
        }

        /// <summary>
        /// Возвращает список идентификаторов необходимых данных.
        /// </summary>
        /// <returns>Список идентификаторов необходимых данных.</returns>
        public IEnumerable<ParameterNames> GetDependending()
        {
            // The same three parameters that SetDepending subscribes to and GetRtdbData writes.
            return new[]
            {
                ParameterNames.FPC, ParameterNames.FPCMonthTime, ParameterNames.FPCMonthTest
            };
        }

        /// <summary>
        /// Возвращает данные.
        /// </summary>
        /// <returns>Данные из локальной модели для записи в базу реального времени.</returns>
        public IEnumerable<ParameterRawData> GetRtdbData()
        {
            // DateOfTest lies in the first week of January 2004, so its Unix timestamp in
            // FPCMonthTime encodes both the weekday and the time, which SetTimeOfTest decodes.
            // FPCMonthTest gets 1 for the week test and 0 for the month test.
            return new[]
            {
                new ParameterRawData(ParameterNames.FPC, RtdbDataConverter.ToRaw(FPCValue)),
                new ParameterRawData(ParameterNames.FPCMonthTime,
                    RtdbDataConverter.ToRaw(DateTimeConverter.ConvertToUnixTimestamp(DateOfTest))),
                new ParameterRawData(ParameterNames.FPCMonthTest, RtdbDataConverter.ToRaw(IsFPCWeekTest? 1 : 0))
            };
        }

        /// <summary>
        /// Событие возникает, когда из модели необходимо загрузить настройки.
        /// </summary>
        public event LoadRequestCommandEventHandler LoadRequestCommand;

        #endregion


        public override void OnReset()
        {
        }
        /// <summary>
        /// Rebuilds FPCResultsTests from the log: entries become rows, sorted newest first,
        /// numbered from 1 and cut to 20. storage must also implement
        /// ILogStorage&lt;FPCTestLogHeader, FPCTestLogEntry&gt;; otherwise the as-cast yields null
        /// and reading Entries throws NullReferenceException. A null storage leaves the current
        /// list untouched.
        /// </summary>
        public void UpdateLogData(IFPCTestStorage  storage)
        {
            int i = 1;
            List<FPCResultTest> listTests = new List<FPCResultTest>();
            if (storage != null)
            {
                foreach (FPCTestLogEntry entry in (storage as ILogStorage<FPCTestLogHeader, FPCTestLogEntry>).Entries)
                {
                    // Null entries are skipped, so the numbering counts only real results.
                    if (entry != null)
                    {
                        listTests.Add(new FPCResultTest
                        {                         
                            TimeOfTest = entry.TimeStamp,
                            StateFPC1 = entry.FPC1,
                            StateFPC2 = entry.FPC2, 
                            StateFPC3 = entry.FPC3,
                            StateFPC4 = entry.FPC4
                        });
                    }
                }
                // сортировка по убыванию времени теста
                listTests.Sort(delegate (FPCResultTest a, FPCResultTest b)
                {
                    // Comparing b against a, rather than a against b, gives descending order by
                    // test time.
                    return b.TimeOfTest.CompareTo(a.TimeOfTest);
                });
   

                // The collection tells the view of the clear and of each entry added.
                FPCResultsTests.Clear();
                RaisePropertyChanged("FPCResultsTests");
                foreach (FPCResultTest res in listTests)
                {
                    // Numbers follow the sorted order, so row 1 is the newest test.
                    res.Num = i++;

                    FPCResultsTests.Add(res);
                    // i has already been incremented, so it reaches 21 right after the 20th row is
                    // added; at most 20 rows are shown.
                    if (i == 20 + 1)
                    {
                        break;
                    }
                }
                RaisePropertyChanged("FPCResultsTests");
            }
        }

        /// <summary>
        /// IsReading is changed only by the synchronization start and finish handlers.
        /// </summary>
        protected virtual bool CanLoad()
        {
            return !IsReading;
        }

        /// <summary>
        /// Чтение из модуля.
        /// </summary>
        protected virtual void OnLoad()
        {
            // Results are cleared first so rows from an earlier read do not stay visible during
            // the new load. The handler is copied to a local so an unsubscribe between the null
            // check and the call cannot leave it null.
            FPCResultsTests.Clear();
            RaisePropertyChanged("FPCResultsTests");
            LoadRequestCommandEventHandler handler = LoadRequestCommand;
            if (handler != null)
            {
                handler(new LoadRequestCommandEventArgs());
            }
        }


        private void LoadFinishedInformed(object sender, InformedEventArgs args)
        {
            IsReading = false;
            // Makes WPF query CanLoad again, so the load command re-enables now instead of waiting
            // for the next input event.
            CommandManager.InvalidateRequerySuggested();
        }

        private void LoadProgressChangedInformed(object sender, InformedEventArgs args)
        {


        }

        private void LoadStartedInformed(object sender, InformedEventArgs args)
        {
            // Disables LoadCommand through CanLoad until the finish event clears the flag.
            IsReading = true;
            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// Установка состояния ФПЦ.
        /// </summary>
        /// <param name="value"></param>
        private void SetStatusFPC(UInt32 value)
        {
            // FPCValue is assigned before the EnaFPC setters, so their bit updates find each bit
            // already as in value and change nothing, and the other bits of the received word stay
            // intact.
            FPCValue = value;

            // A channel state is true only when the low bit of its byte is set and the next bit is
            // clear. For example, 0x00000301 gives StateFPC1 true (byte 0x01) and StateFPC2 false
            // (byte 0x03 has 0x200 set), while EnaFPC1 and EnaFPC2 are both true.
            StateFPC1 = (((value & 0x00000002) != 0x00000002) && ((value & 0x00000001) == 0x00000001));
            StateFPC2 = (((value & 0x00000200) != 0x00000200) && ((value & 0x00000100) == 0x00000100));
            StateFPC3 = (((value & 0x00020000) != 0x00020000) && ((value & 0x00010000) == 0x00010000));
            StateFPC4 = (((value & 0x02000000) != 0x02000000) && ((value & 0x01000000) == 0x01000000));

            EnaFPC1 = ((value & 0x00000001) == 0x00000001);
            EnaFPC2 = ((value & 0x00000100) == 0x00000100);
            EnaFPC3 = ((value & 0x00010000) == 0x00010000);
            EnaFPC4 = ((value & 0x01000000) == 0x01000000);
            // Raised here because FPCValue is a field with no notification of its own.
            this.RaisePropertyChanged("strFPCValue");
        }

        /// <summary>
        /// Установка время теста.
        /// </summary>
        /// <param name="value"></param>
        private void SetTimeOfTest(uint value)
        {
            // Converts the stored Unix timestamp and keeps only its weekday and time of day. For
            // example, a stamp falling on a Sunday at 08:15 gives DayOfTest 0 and DateOfTest 4
            // January 2004 08:15, since 1 + (0 + 3) % 7 = 4.
            var received = DateTimeConverter.UnixTimeStampToDateTime(value);
            // Set first, because the DayOfTest setter reads TimeOfTest to combine the new time
            // with the weekday.
            TimeOfTest = received.TimeOfDay;
            // Read from the received date, because the TimeOfTest setter moves DateOfTest into
            // January 2004 keeping only the day of month.
            DayOfTest = (int)received.DayOfWeek;
            // Both setters do nothing when the value is unchanged, so the date is also set here, in
            // the first week of January 2004 that they use (1 January 2004 is a Thursday).
            DateOfTest = new DateTime(2004, 1, 1 + ((int)received.DayOfWeek + 3) % 7) + received.TimeOfDay;
        }

    }
    /// <summary>
    /// Класс отвечает за представление результатов теста
    /// </summary>
    public class FPCResultTest: ViewModelLocal
    {
        #region Поля

        /// <summary>
        /// Result codes per channel, compared against CommandAcknowledgeTypes values by the
        /// ImgStateFPC getters.
        /// </summary>
        private int stateFPC1;
        private int stateFPC2;
        private int stateFPC3;
        private int stateFPC4;

        #endregion


        public FPCResultTest()
        {
             StateFPC1 = 0;
             StateFPC2 = 0;
             StateFPC3 = 0;
             StateFPC4 = 0;
             NameOfTest = "";
        } 

        /// <summary>
        /// Дата проведения теста
        /// </summary>
        public DateTime TimeOfTest { get; set; }

        /// <summary>
        /// Номер записи
        /// </summary>
        public int Num { get; set; }

        /// <summary>
        /// Результат теста ФПЦ1
        /// </summary>
        public int StateFPC1
        {
            get
            {
                return stateFPC1;
            }
            set
            {
                // Each state setter raises its notice even when the value is unchanged, and also
                // raises the matching ImgStateFPC name so the bound image follows the code.
                stateFPC1 = value;
                RaisePropertyChanged("StateFPC1");
                RaisePropertyChanged("ImgStateFPC1");
            }
        }
        /// <summary>
        /// Результат теста ФПЦ2
        /// </summary>
        public int StateFPC2
        {
            get
            {
                return stateFPC2;
            }
            set
            {
                stateFPC2 = value;
                RaisePropertyChanged("StateFPC2");
                RaisePropertyChanged("ImgStateFPC2");
            }
        }
        /// <summary>
        /// Результат теста ФПЦ3
        /// </summary>
        public int StateFPC3
        {
            get
            {
                return stateFPC3;
            }
            set
            {
                stateFPC3 = value;
                RaisePropertyChanged("StateFPC3");
                RaisePropertyChanged("ImgStateFPC3");
            }
        }
        /// <summary>
        /// Результат теста ФПЦ4
        /// </summary>
        public int StateFPC4
        {
            get
            {
                return stateFPC4;
            }
            set
            {
                stateFPC4 = value;
                RaisePropertyChanged("StateFPC4");
                RaisePropertyChanged("ImgStateFPC4");
            }
        }

        /// <summary>
        /// Maps the channel 1 code to a WPF pack URI of an image in the Resource folder of the
        /// assembly named by App.AppName: Ok gives green, Alarm red, NoAccess yellow, and any other
        /// code grey.
        /// </summary>
        public string ImgStateFPC1
        {
            get
            {
                switch (StateFPC1)
                {
                    case (int)CommandAcknowledgeTypes.Ok:
                        return "/" + App.AppName +";component/Resource/green.png";
                    case (int)CommandAcknowledgeTypes.Alarm:
                        return "/" + App.AppName + ";component/Resource/Red.png";
                    case (int)CommandAcknowledgeTypes.NoAccess:
                        return "/" + App.AppName + ";component/Resource/yellow.png";
                    default:
                        return "/" + App.AppName + ";component/Resource/grey.png";// не проводился
                }
            }
        }
        /// <summary>
        /// Same mapping as ImgStateFPC1, applied to the channel 2 code.
        /// </summary>
        public string ImgStateFPC2
        {
            get
            {
                switch (StateFPC2)
                {
                    case (int)CommandAcknowledgeTypes.Ok:
                        return "/" + App.AppName + ";component/Resource/green.png";
                    case (int)CommandAcknowledgeTypes.Alarm:
                        return "/" + App.AppName + ";component/Resource/Red.png";
                    case (int)CommandAcknowledgeTypes.NoAccess:
                        return "/" + App.AppName + ";component/Resource/yellow.png";
                    default:
                        return "/" + App.AppName + ";component/Resource/grey.png";// не проводился
                }
            }
        }

        /// <summary>
        /// Same mapping as ImgStateFPC1, applied to the channel 3 code.
        /// </summary>
        public string ImgStateFPC3
        {
            get
            {
                switch (StateFPC3)
                {
                    case (int)CommandAcknowledgeTypes.Ok:
                        return "/" + App.AppName + ";component/Resource/green.png";
                    case (int)CommandAcknowledgeTypes.Alarm:
                        return "/" + App.AppName + ";component/Resource/Red.png";
                    case (int)CommandAcknowledgeTypes.NoAccess:
                        return "/" + App.AppName + ";component/Resource/yellow.png";
                    default:
                        return "/" + App.AppName + ";component/Resource/grey.png";// не проводился
                }
            }
        }

        /// <summary>
        /// Same mapping as ImgStateFPC1, applied to the channel 4 code.
        /// </summary>
        public string ImgStateFPC4
        {
            get
            {
                switch (StateFPC4)
                {
                    case (int)CommandAcknowledgeTypes.Ok:
                        return "/" + App.AppName + ";component/Resource/green.png";
                    case (int)CommandAcknowledgeTypes.Alarm:
                        return "/" + App.AppName + ";component/Resource/Red.png";
                    case (int)CommandAcknowledgeTypes.NoAccess:
                        return "/" + App.AppName + ";component/Resource/yellow.png";
                    default:
                        return "/" + App.AppName + ";component/Resource/grey.png";// не проводился
                }
            }
        }
        /// <summary>
        /// Получает или задает наименование теста
        /// </summary>
        public string NameOfTest { get; set; }

    }
}
