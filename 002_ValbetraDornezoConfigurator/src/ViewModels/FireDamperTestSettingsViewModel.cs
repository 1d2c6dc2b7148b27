/*
 * Runs the fire damper test screen by wiring handlers to three device parameters, decoding a
 * packed status word into open, close and alarm cells for each damper, and turning the remaining
 * test time into a progress value and a step. SetDepending must be called before device data
 * arrives. The start command only asks SetTestType listeners to write the test type, and the new
 * state comes back through the FPCTest handler. A one-second timer started with the test, together
 * with the blink flag, decides how status updates are reported and makes moving dampers flash.
 */
using System;
using System.Windows.Input;

using Valbetra.Dornezo.Configurator.Policy;
using Valbetra.Dornezo.Rtdb;
using Valbetra.Dornezo.Rtdb.Models;
using Valbetra.Dornezo.Configurator.Models;
using System.Collections.Generic;
using GalaSoft.MvvmLight.Command;
using System.Threading;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
	/// <summary>
	/// ViewModal для теста огнезадерживающего клапана.
	/// </summary>
	public class FireDamperTestViewModel : TestPartViewModel, Models.IRtdbDependent, Models.IRtdbUpdates
    {
        #region Dependending

        /// <summary>
        /// Установить зависимые параметры.
        /// </summary>
        /// <param name="dataManager">Менеджер данных.</param>
        public void SetDepending(Models.DataManager dataManager)
        {
            // Each new status word from the device is decoded into the four damper columns of the
            // results table.
            dataManager.FPCRecevie.Changed += () =>
            {
                SetStatusFPC(dataManager.FPCRecevie.Value);
            };

            // The device's test state drives the local state: zero means no test is running, so
            // the progress timer is disposed and progress and step are cleared, while any other
            // value disposes timerwithouttest instead.
            dataManager.FPCTest.Changed += () =>
            {
                // The raw value is cast to byte, so only its low eight bits are kept.
                StateFPCTest = (byte)dataManager.FPCTest.Value;
                if (StateFPCTest == 0)
                {
                    if (timer != null)
                        timer.Dispose();
                    TestProgress = 0; // Не тестируется
                    Step = FireDamperTestStep.Step0;
                    // TestProgress is an auto-property that raises nothing itself, so the change
                    // is announced here.
                    RaisePropertyChanged(("TestProgress"));
                }
                else
                {
                    if (timerwithouttest != null)
                        timerwithouttest.Dispose(); // Тестируется
                }
            };

            // Converts the device's remaining test time into elapsed progress over a fixed length
            // of 260. When the max is below the reported time, or parked at uint.MaxValue, it is
            // re-armed to 260 and no progress is computed on that update.
            dataManager.FPCTestTime.Changed += () =>
            {
                if (FPCProgressMax < dataManager.FPCTestTime.Value || FPCProgressMax == uint.MaxValue)
                {
                    FPCProgressMax = 260;
                }
                else
                {
                    // Example: a reported time of 200 gives progress 260 - 200 = 60, which selects
                    // Step2 below, and a time of 0 gives progress 0.
                    if (dataManager.FPCTestTime.Value < 260)
                    {
                        FPCTestProgress = dataManager.FPCTestTime.Value == 0 ? 0 : FPCProgressMax - dataManager.FPCTestTime.Value;
                    }
                    else
                    {
                        // For times of 260 or more progress is zero and the step returns to Step0,
                        // except that Step1 is kept.
                        FPCTestProgress = 0;
                        if (Step != FireDamperTestStep.Step1)
                            Step = FireDamperTestStep.Step0;

                    }
                    // Progress ranges map to steps: 2–5 is Step1, 6–120 Step2, 121–130 Step3,
                    // 131–250 Step4 and 251–260 Step5, while 0 and 1 leave the step unchanged.
                    if (FPCTestProgress > 1 && FPCTestProgress <= 5)
                        Step = FireDamperTestStep.Step1;
                    if (FPCTestProgress > 5 && FPCTestProgress <= 120)
                        Step = FireDamperTestStep.Step2;
                    if (FPCTestProgress > 120 && FPCTestProgress <= 130)
                        Step = FireDamperTestStep.Step3;
                    if (FPCTestProgress > 130 && FPCTestProgress <= 250)
                        Step = FireDamperTestStep.Step4;
                    if (FPCTestProgress > 250 && FPCTestProgress <= 260)
                        Step = FireDamperTestStep.Step5;
                    RaiseStepped();
                }

                // When progress equals the max, progress resets and the max is parked at
                // uint.MaxValue so the next update re-arms it at 260.
                if (FPCTestProgress == FPCProgressMax)
                {
                    FPCTestProgress = 0;
                    FPCProgressMax = uint.MaxValue;
                }
                // The cancel button stays enabled only while progress is nonzero.
                IsEndTestEnable = FPCTestProgress != 0 ? true : false;
            };


        }

		/// <summary>
		/// Событие вызывается при изменении параметра.
		/// </summary>
		public event Action Stepped;

        /// <summary>
        /// Copies the handler into a local before the null check so the check and the call use the
        /// same delegate.
        /// </summary>
        private void RaiseStepped()
		{
			var handle = Stepped;
			if (handle != null) handle();
		}

        /// <summary>
        /// Step raises no property change notification; its changes are announced only through
        /// Stepped, wherever RaiseStepped is called.
        /// </summary>
        private FireDamperTestStep step;

        /// <summary>
		/// Свойство содержит текущий шаг теста.
		/// </summary>
		public FireDamperTestStep Step
		{
			get { return step; }
			set { step = value; }
		}

        #endregion

        #region Properrties

        /// <summary>
        ///  Свойство возвращает команду "Пуск теста".
        /// </summary>
        public ICommand StartTestCommand
        {
            get { return startTestCommand; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Конструктор для класса FireDamperTestVIewModel
        /// </summary>
        public FireDamperTestViewModel()
			: base(CitizenId.TestFireDumper, ResetSettingsAvailable.Allowed)
        {
            // The results table has four fixed rows in this order: E16 alarm, E14 alarm, open and
            // close. SetStatusFPC writes them by index 0 to 3, and the state list holds one entry
            // per damper.
            fpcResultsTest = new List<FPCResultTest>();
            fpcStateTest = new List<FPCStateTest>();
            for (int i = 0; i < 4; i++)
                fpcStateTest.Add(new FPCStateTest(0));
            fpcResultsTest.Add(new FPCResultTest{NameOfTest= Configurator.Properties.Resources.FPCTest_Row_Alarm_E16});
            fpcResultsTest.Add(new FPCResultTest{NameOfTest = Configurator.Properties.Resources.FPCTest_Row_Alarm_E14});
            fpcResultsTest.Add(new FPCResultTest{NameOfTest = Configurator.Properties.Resources.FPCTest_Row_Open});
            fpcResultsTest.Add(new FPCResultTest{NameOfTest = Configurator.Properties.Resources.FPCTest_Row_Close});
            startTestCommand = new RelayCommand(OnStartTestCommand);
        }

        /// <summary>
        /// Метод отвечает за таймер, для отображения прогресса процесса тестирования
        /// </summary>
        private void RunTimer()
        {
            // System.Threading.Timer callbacks run on a thread-pool thread, here every second
            // after a one-second delay.
            var tm = new TimerCallback(ReadAlarmsFromDevice);
            timerwithouttest = new Timer(tm, null, 1000, 1000);
        }

        /// <summary>
        /// Прогресс тестирования
        /// </summary>
        public uint FPCTestProgress
        {
            get
            {
                return fpcTestProgress;
            }

            set
            {
                fpcTestProgress = value;
                RaisePropertyChanged("FPCTestProgress");
            }
        }

        /// <summary>
        /// Максимальное значение прогресса
        /// </summary>
        public uint FPCProgressMax
        {
            get
            {
                return fpcTestProgressMax;
            }

            set
            {
                fpcTestProgressMax = value;
                RaisePropertyChanged("FPCProgressMax");
            }
        }

        /// <summary>
        /// Включение или выключение кнопки Отмены теста
        /// </summary>
        public bool IsEndTestEnable
        {
            get
            {
                return isEndTestEnable;
            }

            set
            {
                isEndTestEnable = value;
                RaisePropertyChanged("IsEndTestEnable");
            }
        }

        /// <summary>
        /// Задание состояния теста
        /// </summary>
        /// <param name="value">Строка состояния ответа из регистра Ram.</param>
        private void SetStatusFPC(uint value)
        {
            // The 32-bit status word holds one byte per damper, lowest byte first. Example:
            // 0x00000409 gives damper 1 the byte 0x09 and damper 2 the byte 0x04.
            fpcStateTest[0] = new FPCStateTest((byte)(value & 0xFF));// FPC1
            fpcStateTest[1] = new FPCStateTest((byte)((value >> 8) & 0xFF));//FPC2
            fpcStateTest[2] = new FPCStateTest((byte)((value >> 16) & 0xFF));//FPC3
            fpcStateTest[3] = new FPCStateTest((byte)((value >> 24) & 0xFF));//FPC4           

            // Формирование таблицы отображения результатов теста
            fpcResultsTest[1].StateFPC1 = fpcStateTest[0].E14 == 1 ? 2 : 0;
            fpcResultsTest[1].StateFPC2 = fpcStateTest[1].E14 == 1 ? 2 : 0;
            fpcResultsTest[1].StateFPC3 = fpcStateTest[2].E14 == 1 ? 2 : 0;
            fpcResultsTest[1].StateFPC4 = fpcStateTest[3].E14 == 1 ? 2 : 0;

            // Alarm cells hold 2 when set and 0 otherwise. E16 is compared with 2 because
            // FPCStateTest keeps it as the raw bit value, while E14 is 0 or 1.
            fpcResultsTest[0].StateFPC1 = fpcStateTest[0].E16 == 2 ? 2 : 0;
            fpcResultsTest[0].StateFPC2 = fpcStateTest[1].E16 == 2 ? 2 : 0;
            fpcResultsTest[0].StateFPC3 = fpcStateTest[2].E16 == 2 ? 2 : 0;
            fpcResultsTest[0].StateFPC4 = fpcStateTest[3].E16 == 2 ? 2 : 0;

            // The open row shows 3 when the damper is opened and the close row shows 3 when it is
            // closed. While opening or closing, the cell alternates between 3 and 0 through blink.
            // The next two checks clear the cell in the opposite row, and any other state leaves
            // both cells as they were.
            if (fpcStateTest[0].State == FPCstate.Opened)
            {
                fpcResultsTest[2].StateFPC1 = 3;
            }
            else
            if (fpcStateTest[0].State == FPCstate.Opening)
            {
                fpcResultsTest[2].StateFPC1 = !blink ? 3 : 0;
            }

            if (fpcStateTest[0].State == FPCstate.Closed)
            {
                fpcResultsTest[3].StateFPC1 = 3;
            }
            else
            if (fpcStateTest[0].State == FPCstate.Closing)
            {
                fpcResultsTest[3].StateFPC1 = !blink ? 3 : 0;
            }
            if ((fpcStateTest[0].State == FPCstate.Opened) || (fpcStateTest[0].State == FPCstate.Opening))
            {
                fpcResultsTest[3].StateFPC1 = 0;
            }
            if ((fpcStateTest[0].State == FPCstate.Closed) || (fpcStateTest[0].State == FPCstate.Closing))
            {
                fpcResultsTest[2].StateFPC1 = 0;
            }



            // Same open and close logic for damper 2.
            if (fpcStateTest[1].State == FPCstate.Opened)
            {
                fpcResultsTest[2].StateFPC2 = 3;
            }
            else
            if (fpcStateTest[1].State == FPCstate.Opening)
            {
                fpcResultsTest[2].StateFPC2 = !blink ? 3 : 0;
            }

            if (fpcStateTest[1].State == FPCstate.Closed)
            {
                fpcResultsTest[3].StateFPC2 = 3;
            }
            else
            if (fpcStateTest[1].State == FPCstate.Closing)
            {
                fpcResultsTest[3].StateFPC2 = !blink ? 3 : 0;
            }
            if ((fpcStateTest[1].State == FPCstate.Opened) || (fpcStateTest[1].State == FPCstate.Opening))
            {
                fpcResultsTest[3].StateFPC2 = 0;
            }
            if ((fpcStateTest[1].State == FPCstate.Closed) || (fpcStateTest[1].State == FPCstate.Closing))
            {
                fpcResultsTest[2].StateFPC2 = 0;
            }

            // Same open and close logic for damper 3.
            if (fpcStateTest[2].State == FPCstate.Opened)
            {
                fpcResultsTest[2].StateFPC3 = 3;
            }
            else
            if (fpcStateTest[2].State == FPCstate.Opening)
            {
                fpcResultsTest[2].StateFPC3 = !blink ? 3 : 0;
            }

            if (fpcStateTest[2].State == FPCstate.Closed)
            {
                fpcResultsTest[3].StateFPC3 = 3;
            }
            else
            if (fpcStateTest[2].State == FPCstate.Closing)
            {
                fpcResultsTest[3].StateFPC3 = !blink ? 3 : 0;
            }
            if ((fpcStateTest[2].State == FPCstate.Opened) || (fpcStateTest[2].State == FPCstate.Opening))
            {
                fpcResultsTest[3].StateFPC3 = 0;
            }
            if ((fpcStateTest[2].State == FPCstate.Closed) || (fpcStateTest[2].State == FPCstate.Closing))
            {
                fpcResultsTest[2].StateFPC3 = 0;
            }

            // Same open and close logic for damper 4.
            if (fpcStateTest[3].State == FPCstate.Opened)
            {
                fpcResultsTest[2].StateFPC4 = 3;
            }
            else
            if (fpcStateTest[3].State == FPCstate.Opening)
            {
                fpcResultsTest[2].StateFPC4 = !blink ? 3 : 0;
            }

            if (fpcStateTest[3].State == FPCstate.Closed)
            {
                fpcResultsTest[3].StateFPC4 = 3;
            }
            else
            if (fpcStateTest[3].State == FPCstate.Closing)
            {
                fpcResultsTest[3].StateFPC4 = !blink ? 3 : 0;
            }
            if ((fpcStateTest[3].State == FPCstate.Opened) || (fpcStateTest[3].State == FPCstate.Opening))
            {
                fpcResultsTest[3].StateFPC4 = 0;
            }
            if ((fpcStateTest[3].State == FPCstate.Closed) || (fpcStateTest[3].State == FPCstate.Closing))
            {
                fpcResultsTest[2].StateFPC4 = 0;
            }

            
            // Until the timer callback first runs, status updates go through SetCurrentState,
            // which raises Stepped only while a test is active; after that, Stepped is raised on
            // every status update.
            if (istimerrun == false)
                SetCurrentState();
            else
                RaiseStepped();
            // Toggled once per status word, so a moving damper's cell flashes at the rate status
            // updates arrive.
            blink = !blink;
            RaisePropertyChanged("FPCResultsTest");

        }

        /// <summary>
        /// Доступность кнопки запуска теста
        /// </summary>
        public bool IsStart
        {
            get
            {
                return isStart;
            }

            set
            {
                // Notifies only on a real change, because StateFPCTest assigns IsStart on every
                // write.
                if (isStart != value)
                {
                    isStart = value;
                    RaisePropertyChanged("IsStart");
                }
            }
        }

        /// <summary>
        /// Определение текущего состояния теста
        /// </summary>
        /// <returns></returns>
        private FPCstate SetCurrentState()
        {
            // Picks the smallest nonzero state among the four dampers by enum value. Example:
            // values 8, 0, 4 and 16 first pick 8, then the second scan lowers it to 4. If all four
            // are zero, the result stays FPCstate.Fail.
            var state = FPCstate.Fail;
            for (int i = 0; i < 4; i++)
            {
                if ((int)fpcStateTest[i].State > 0)
                {
                    state = fpcStateTest[i].State;
                    break;
                }
            }
            if ((int)state != 0)
            {
                for (int i = 0; i < 4; i++)
                {
                    if (((int)fpcStateTest[i].State > 0)
                        && (fpcStateTest[i].State) < state)
                    {
                        state = fpcStateTest[i].State;
                    }
                }
            }

            if (StateFPCTest != 0)
                RaiseStepped();

            return state;
        }

        #region IRtdbDependent and RtdbUpdater members

        /// <summary>
        /// Получить список параметров, который влияют на вызмешение параметров.
        /// </summary>
        /// <returns>Список параметров.</returns>
        public IEnumerable<ParameterNames> GetDependending()
        {
            // Lists the three device parameters whose changes this view model reads.
            return new ParameterNames[] { ParameterNames.FpcStateRecieve,
                ParameterNames.FpcTestType,ParameterNames.FpcTestTime  };
        }

        /// <summary>
        /// Обновить значения параметров.
        /// </summary>
        /// <returns> Набор изменённых параметров.</returns>
        public IEnumerable<ParameterRawData> GetRtdbData()
        {
            // Reports the current test state as the FpcTestType value, so an idle state writes 0.
            return new[] 
			{   
                new ParameterRawData(ParameterNames.FpcTestType, RtdbDataConverter.ToRaw((int)StateFPCTest))
			};
        }

        #endregion // IRtdbDependent and RtdbUpdater members

        #endregion

        #region Properties

        /// <summary>
        /// Свойство содержит колекцию результатов выполнения теста.
        /// </summary>
        public List<FPCResultTest> FPCResultsTest
        {
            get
            {
                return fpcResultsTest;
            }
        }

        /// <summary>
        /// Свойство содержит колекцию состотаний теста.
        /// </summary>
        public List<FPCStateTest> FPCStateTest
        {
            get
            {
                return fpcStateTest;
            }
        }

        /// <summary>
        /// Состояние процесса тестирования.
        /// </summary>
        public byte StateFPCTest
        {
            get
            {
                return stateFPCTest;
            }

            set
            {
                // IsStart is set on every write, before the change check, so the start button is
                // enabled exactly when the state is zero.
                IsStart = value == 0 ? true : false;
                if (stateFPCTest != value)
                {
                    stateFPCTest = value;
                    RaisePropertyChanged("StateFPCTest");
                }
            }
        }

        #endregion

        #region TestProgress

        /// <summary>
        /// Свойство содержит максимальное значение для прогресса теста.
        /// </summary>
        public int TestProgressMax { get; set; } = 260;

        /// <summary>
        /// Свойство содержит текущее значение в прогрессе выполнения теста.
        /// </summary>
        public int TestProgress { get; set; }

        #endregion

        
        #region Members and data

        /// <summary>
		/// Обработчик события нажатия кнопки "Пуск теста".
		/// </summary>
        private void OnStartTestCommand()
        {
            // Acts as a toggle: when idle it requests test type 1 and starts the one-second timer,
            // otherwise it requests 0. StateFPCTest itself is not changed here; it follows the
            // device through the FPCTest handler.
            if (StateFPCTest == 0)
            {
                OnSetTestTypeRequest(new[]{
                new ParameterRawData(ParameterNames.FpcTestType, RtdbDataConverter.ToRaw(1))});
                var tm = new TimerCallback(ReadAlarmsFromDevice);
                // The FPCTest handler disposes this timer when the device reports state zero.
                timer = new Timer(tm, null, 1000, 1000);
            }
            else
                OnSetTestTypeRequest(new[]{
                new ParameterRawData(ParameterNames.FpcTestType, RtdbDataConverter.ToRaw(0))});
            RaiseStepped();
        }

        /// <summary>
        /// Событие запроса на запись параметров.
        /// </summary>
        public event Action<IEnumerable<ParameterRawData>> SetTestType;

        /// <summary>
        /// Вызывает событие SetTestType, для записи параметров.
        /// </summary>
        /// <param name="prmRawData">Список параметров для записи.</param>
        private void OnSetTestTypeRequest(IEnumerable<ParameterRawData> prmRawData)
        {
            var setTestType = SetTestType;
            if (setTestType != null) setTestType(prmRawData);
        }

        /// <summary>
        /// Метод вызывется ежесекундно для обновления значения параметров.
        /// </summary>
        private void ReadAlarmsFromDevice(object data)
        {
            // Setting this flag makes SetStatusFPC raise Stepped directly instead of calling
            // SetCurrentState. The notification lets bindings reread TestProgress, and it is
            // raised from the timer's thread.
            istimerrun = true;
            RaisePropertyChanged("TestProgress");
        }

        private readonly List<FPCResultTest> fpcResultsTest;
        private readonly List<FPCStateTest> fpcStateTest;
        private readonly ICommand startTestCommand;
        private byte stateFPCTest;
        private uint fpcTestProgressMax;
        private uint fpcTestProgress;
        private bool isEndTestEnable;
        /// <summary>
        /// timer is started by the start command, while timerwithouttest is created only by
        /// RunTimer and disposed once a test becomes active.
        /// </summary>
        private System.Threading.Timer timer;
        private Timer timerwithouttest;
        private bool istimerrun;
        /// <summary>
        /// blink alternates on each status update and picks the flashing phase for opening and
        /// closing cells.
        /// </summary>
        bool blink;
        bool isStart;
        #endregion

    }// FireDamperTestViewModel

    /// <summary>
    /// Модель данных определенного состояния теста
    /// </summary>
    public class FPCStateTest
    {
        /// <summary>
        /// Decodes one damper byte: bit 0 is the E14 alarm (0 or 1), bit 1 is the E16 alarm kept as
        /// 0 or 2, and bits 2–4 (mask 28) give the motion state. Example: 0x09 gives E14 1, E16 0
        /// and a masked value of 8, which maps to Closing.
        /// </summary>
        public FPCStateTest(byte value)
        {
            E14 = (byte)(value & 1);
            E16 = (byte)(value & 2);
            switch(value & 28)
            {
                // Masked values 4 and 8 map to named states; every other masked value, including
                // 0, is cast to FPCstate directly.
                case 4:
                    State = FPCstate.Closed;
                    break;
                case 8:
                    State = FPCstate.Closing;
                    break;
                default:
                    State= (FPCstate)(value&28);
                    break;
            }
        }

        public byte E14 { get; set; }
        public byte E16 { get; set; }
        public FPCstate State { get; set; }

    }
}
