/*
 * Drives a test on four units from values pushed by a DataManager. SetDepending must be called
 * first, because it subscribes the three handlers that do all the updating. FPCRecevie carries
 * four packed status bytes, which SetStatusFPC decodes into FPCStateTest and into the four rows of
 * FPCResultsTest. FPCTest carries the run state, and FPCTestTime carries a countdown that becomes
 * FPCTestProgress and Step. The start command writes trigger 1 or 0 through the SetTestType event
 * and locks or unlocks the UI through IPoliceman. The flag testfiredamperstarted is shared by the
 * command and the countdown handler so that each lock and unlock happens once.
 */
using System.Collections.Generic;
using System.Windows.Input;
using Valbetra.Dornezo.Configurator.Models;
using Valbetra.Dornezo.Configurator.Policy;
using Valbetra.Dornezo.Configurator.Properties;
using Valbetra.Dornezo.Core;
using Valbetra.Dornezo.Rtdb;
using Valbetra.Dornezo.Rtdb.Models;
using GalaSoft.MvvmLight.CommandWpf;
using Unity;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    using System;

    public class FireDamperTestViewModel : TestPartViewModel, IRtdbDependent, IRtdbUpdates
    {
        /// <summary>
        /// Flipped at the end of every SetStatusFPC call, so cells for an Opening or Closing unit
        /// alternate between 3 and 0 on successive status updates.
        /// </summary>
        private bool _blink;
        private bool _isEndTestEnable;
        private bool _isStart;
        /// <summary>
        /// Set by the timer callback. Once true, SetStatusFPC raises Stepped directly instead of
        /// going through SetCurrentState.
        /// </summary>
        private bool _istimerrun;

        private byte _stateFpcTest;

        private System.Threading.Timer _timer;

        private uint _fpcTestProgress;
        /// <summary>
        /// Besides 260, this can hold uint.MaxValue, which marks a finished countdown; the next
        /// FPCTestTime update then resets it to 260.
        /// </summary>
        private uint _fpcTestProgressMax;

        public int TestProgressMax { get; set; } = 260;

        /// <summary>
        /// True while the UI is locked for a running test. It stops the countdown handler from
        /// locking twice and lets it unlock only once.
        /// </summary>
        private bool testfiredamperstarted = false;
        public FireDamperTestViewModel()
            : base(CitizenId.TestFireDumper, ResetSettingsAvailable.Allowed)
        {
            FPCResultsTest = new List<FPCResultTest>();
            FPCStateTest = new List<FPCStateTest>();
            // Exactly four entries, one per byte of FPCRecevie; SetStatusFPC indexes 0 to 3
            // without checks.
            for (int i = 0; i < 4; i++)
            {
                FPCStateTest.Add(new FPCStateTest(0));
            }

            // Row order matters: SetStatusFPC writes E16 alarms to index 0, E14 alarms to 1, open
            // to 2 and close to 3.
            FPCResultsTest.Add(new FPCResultTest { NameOfTest = Resources.FPCTest_Row_Alarm_E16});
            FPCResultsTest.Add(new FPCResultTest { NameOfTest = Resources.FPCTest_Row_Alarm_E14});
            FPCResultsTest.Add(new FPCResultTest { NameOfTest = Resources.FPCTest_Row_Open});
            FPCResultsTest.Add(new FPCResultTest { NameOfTest = Resources.FPCTest_Row_Close});

            StartTestCommand = new RelayCommand(OnStartTestCommand);
        }

        public bool IsEndTestEnable
        {
            get { return _isEndTestEnable; }
            set
            {
                _isEndTestEnable = value;
                RaisePropertyChanged("IsEndTestEnable");
            }
        }

        public bool IsStart
        {
            get { return _isStart; }
            set
            {
                if (_isStart != value)
                {
                    _isStart = value;
                    RaisePropertyChanged("IsStart");
                }

            }
        }

        public byte StateFPCTest
        {
            get { return _stateFpcTest; }
            set
            {
                // Recomputed on every assignment, even when the value is unchanged; true only
                // while the test state is 0 (idle).
                IsStart = value == 0;

                if (_stateFpcTest != value)
                {
                    _stateFpcTest = value;
                    RaisePropertyChanged("StateFPCTest");
                }
            }
        }

        public FireDamperTestStep Step { get; set; }

        public ICommand StartTestCommand { get; }
        public int TestProgress { get; set; }

        public List<FPCResultTest> FPCResultsTest { get; }
        public List<FPCStateTest> FPCStateTest { get; }

        public uint FPCProgressMax
        {
            get { return _fpcTestProgressMax; }
            set
            {
                _fpcTestProgressMax = value;
                RaisePropertyChanged("FPCProgressMax");
            }
        }

        public uint FPCTestProgress
        {
            get { return _fpcTestProgress; }
            set
            {
                _fpcTestProgress = value;
                RaisePropertyChanged("FPCTestProgress");
            }
        }

        public void SetDepending(DataManager dataManager)
        {

            // Each call adds another set of handlers, so calling this twice would process every
            // update twice.
            dataManager.FPCRecevie.Changed += () =>
                                              {
                                                  SetStatusFPC(dataManager.FPCRecevie.Value);
                                              };


            dataManager.FPCTest.Changed += () =>
                                           {
                                               // The cast keeps only the low 8 bits of the
                                               // parameter value.
                                               StateFPCTest = (byte)dataManager.FPCTest.Value;

                                               // The test has stopped: the timer started by the
                                               // command is disposed and progress goes back to
                                               // zero.
                                               if (StateFPCTest == 0)
                                               {
                                                   if (_timer != null)
                                                   {
                                                       _timer.Dispose();
                                                   }
                                                   TestProgress = 0;
                                                   Step = FireDamperTestStep.Step0;
                                                   // TestProgress is an auto-property, so its change
                                                   // notice has to be raised by hand.
                                                   RaisePropertyChanged("TestProgress");
                                               }

                                           };

            dataManager.FPCTestTime.Changed += () =>
                                               {
                                                   // Either case only resets the maximum to 260 and
                                                   // computes no step on this update. For example,
                                                   // after completion the maximum is uint.MaxValue, so
                                                   // the next update lands here.
                                                   if (FPCProgressMax < dataManager.FPCTestTime.Value || FPCProgressMax == uint.MaxValue)
                                                   {
                                                       FPCProgressMax = 260;
                                                   }
                                                   else
                                                   {
                                                       // A value below 260 is remaining time, and progress
                                                       // = max − remaining. For example, max 260 and
                                                       // remaining 200 give progress 60, which is Step2.
                                                       if (dataManager.FPCTestTime.Value < 260)
                                                       {
                                                           // Remaining time reaching 0 after progress had
                                                           // started, with the UI locked, means the test ended,
                                                           // so the UI is unlocked.
                                                           if (dataManager.FPCTestTime.Value == 0 && FPCTestProgress != 0 && testfiredamperstarted == true)
                                                           {
                                                               InstanceManager.Container.Resolve<IPoliceman>().SetBusy(true);
                                                               testfiredamperstarted = false;
                                                           }
                                                           // A remaining time of 0 gives progress 0, not the
                                                           // full maximum.
                                                           FPCTestProgress = dataManager.FPCTestTime.Value == 0 ? 0 : FPCProgressMax - dataManager.FPCTestTime.Value;
                                                       }
                                                       else
                                                       {
                                                           // A value of 260 or more means not yet counting:
                                                           // Step1 is kept if already set, otherwise the step
                                                           // drops to Step0.
                                                           FPCTestProgress = 0;
                                                           if (Step != FireDamperTestStep.Step1)
                                                           {
                                                               Step = FireDamperTestStep.Step0;
                                                           }
                                                           
                                                       }

                                                       // Ranges: 2–5 Step1, 6–120 Step2, 121–130 Step3,
                                                       // 131–250 Step4, 251–260 Step5. Progress 0 or 1
                                                       // keeps whatever step was set above or before.
                                                       if (FPCTestProgress > 1 && FPCTestProgress <= 5)
                                                       {
                                                           Step = FireDamperTestStep.Step1;
                                                       }

                                                       if (FPCTestProgress > 5 && FPCTestProgress <= 120)
                                                       {
                                                           Step = FireDamperTestStep.Step2;
                                                       }

                                                       if (FPCTestProgress > 120 && FPCTestProgress <= 130)
                                                       {
                                                           Step = FireDamperTestStep.Step3;
                                                       }

                                                       if (FPCTestProgress > 130 && FPCTestProgress <= 250)
                                                       {
                                                           Step = FireDamperTestStep.Step4;
                                                       }

                                                       if (FPCTestProgress > 250 && FPCTestProgress <= 260)
                                                       {
                                                           Step = FireDamperTestStep.Step5;
                                                       }

                                                       RaiseStepped();
                                                   }

                                                   // This also holds when both are 0. At the very first
                                                   // update, a remaining time of 0 leaves the maximum
                                                   // at 0, which is then moved to the uint.MaxValue
                                                   // marker.
                                                   if (FPCTestProgress == FPCProgressMax)
                                                   {
                                                       FPCTestProgress = 0;
                                                       FPCProgressMax = uint.MaxValue;
                                                   }

                                                   // If progress appears while the flag is false, as
                                                   // for a test not started through StartTestCommand,
                                                   // the UI is locked here instead.
                                                   IsEndTestEnable = FPCTestProgress != 0;
                                                   if (IsEndTestEnable == true && testfiredamperstarted == false)
                                                   {
                                                       //Запретить все варкпейсы и меню при тесте
                                                       InstanceManager.Container.Resolve<IPoliceman>().SetBusy(false, CitizenId.TabMain, CitizenId.TabTests, CitizenId.TestFireDumper, CitizenId.TabDataBase);
                                                       testfiredamperstarted = true;
                                                   }
                                               };
        }

        public IEnumerable<ParameterNames> GetDependending()
        {
            // The parameters whose updates this view model needs.
            return new[]
                   {
                       ParameterNames.PRM_FPVALVE_ERROR_REG,
                       ParameterNames.COM_SAV_1_TRIGGER,
                       ParameterNames.PRM_IO_STATE_COMM_RIGHT_INPUTS
                   };
        }

        public IEnumerable<ParameterRawData> GetRtdbData()
        {
            // Reports the current test state as the trigger value.
            return new[]
                   {
                       new ParameterRawData(ParameterNames.COM_SAV_1_TRIGGER, RtdbDataConverter.ToRaw((int) StateFPCTest))
                   };
        }

        public event Action<IEnumerable<ParameterRawData>> SetTestType;

        public event Action Stepped;

        private void OnSetTestTypeRequest(IEnumerable<ParameterRawData> prmRawData)
        {
            // The handler is copied first so an unsubscribe between the null check and the call
            // cannot cause a null call.
            var handler = SetTestType;
            if (handler != null)
            {
                handler(prmRawData);
            }
        }

        private void OnStartTestCommand()
        {
            // The command toggles: state 0 starts the test, and any other state stops it.
            var policeman = InstanceManager.Container.Resolve<IPoliceman>();
            //Включение теста
            if (StateFPCTest == 0)
            {
                //Запретить все варкпейсы и меню при тесте
                policeman.SetBusy(false, CitizenId.TabMain, CitizenId.TabTests, CitizenId.TestFireDumper, CitizenId.TabDataBase);
                testfiredamperstarted = true;

                // The write itself is left to whoever handles SetTestType.
                OnSetTestTypeRequest(new[] { new ParameterRawData(ParameterNames.COM_SAV_1_TRIGGER, RtdbDataConverter.ToRaw(1)) });

                var callback = new System.Threading.TimerCallback(ReadAlarmsFromDevice);
                // Fires first after 1 s and then every second on a thread-pool thread. It is
                // disposed only when FPCTest returns to 0.
                _timer = new System.Threading.Timer(
                    callback, null,
                    1000, 1000);
            }
            else //отключение теста
            {
                // SetBusy(true) with no list releases the lock set at start.
                policeman.SetBusy(true);

                OnSetTestTypeRequest(new[] { new ParameterRawData(ParameterNames.COM_SAV_1_TRIGGER, RtdbDataConverter.ToRaw(0)) });
            }
            // Raised after both start and stop.
            RaiseStepped();
        }

        private void RaiseStepped()
        {
            var handler = Stepped;
            if (handler != null) handler();
        }


        /// <summary>
        /// Ignores its argument; its only effects are the flag and a TestProgress notice raised
        /// from the timer thread.
        /// </summary>
        private void ReadAlarmsFromDevice(object data)
        {
            _istimerrun = true;
            RaisePropertyChanged("TestProgress");
        }

        /// <summary>
        /// Starts at Fail and takes the first unit with a positive State, then the smallest
        /// positive State among all four. If no unit is positive, Fail is returned unchanged.
        /// Stepped is raised only while a test is active.
        /// </summary>
        private FPCstate SetCurrentState()
        {
            var state = FPCstate.Fail;

            for (int i = 0; i < 4; i++)
            {
                if (FPCStateTest[i].State > 0)
                {
                    state = FPCStateTest[i].State;
                    break;
                }
            }
            if (state != 0)
            {
                for (int i = 0; i < 4; i++)
                {
                    if (FPCStateTest[i].State > 0 && FPCStateTest[i].State < state)
                    {
                        state = FPCStateTest[i].State;
                    }
                }
            }


            if (StateFPCTest != 0)
            {
                RaiseStepped();
            }

            return state;
        }

        /// <summary>
        /// Byte n of value (low byte first) belongs to unit n. For example, 0x00000805 gives unit 0
        /// the byte 0x05 (E14 set, Closed), unit 1 the byte 0x08 (Closing), and units 2 and 3 zero.
        /// </summary>
        private void SetStatusFPC(uint value)
        {
            // The entries are replaced rather than edited, so SetCurrentState reads these fresh
            // objects.
            FPCStateTest[0] = new FPCStateTest((byte)(value & 0xFF));
            FPCStateTest[1] = new FPCStateTest((byte)((value >> 8) & 0xFF));
            FPCStateTest[2] = new FPCStateTest((byte)((value >> 16) & 0xFF));
            FPCStateTest[3] = new FPCStateTest((byte)((value >> 24) & 0xFF));


            // Cell code 2 marks an alarm and 0 clears it.
            FPCResultsTest[1].StateFPC1 = FPCStateTest[0].E14 == 1 ? 2 : 0;
            FPCResultsTest[1].StateFPC2 = FPCStateTest[1].E14 == 1 ? 2 : 0;
            FPCResultsTest[1].StateFPC3 = FPCStateTest[2].E14 == 1 ? 2 : 0;
            FPCResultsTest[1].StateFPC4 = FPCStateTest[3].E14 == 1 ? 2 : 0;

            // E16 is masked with 0x02 and not shifted, so a set bit reads as 2.
            FPCResultsTest[0].StateFPC1 = FPCStateTest[0].E16 == 2 ? 2 : 0;
            FPCResultsTest[0].StateFPC2 = FPCStateTest[1].E16 == 2 ? 2 : 0;
            FPCResultsTest[0].StateFPC3 = FPCStateTest[2].E16 == 2 ? 2 : 0;
            FPCResultsTest[0].StateFPC4 = FPCStateTest[3].E16 == 2 ? 2 : 0;

            #region Распаковка заслонок

            // For each unit, Opened gives 3 and Opening gives 3 or 0 by blink phase, and the close
            // row works the same way. A state that matches neither leaves both cells at their
            // previous values.
            if (FPCStateTest[0].State == FPCstate.Opened)
            {
                FPCResultsTest[2].StateFPC1 = 3;
            }
            else if (FPCStateTest[0].State == FPCstate.Opening)
            {
                FPCResultsTest[2].StateFPC1 = !_blink ? 3 : 0;
            }

            if (FPCStateTest[0].State == FPCstate.Closed)
            {
                FPCResultsTest[3].StateFPC1 = 3;
            }
            else if (FPCStateTest[0].State == FPCstate.Closing)
            {
                FPCResultsTest[3].StateFPC1 = !_blink ? 3 : 0;
            }

            // Clears the opposite row so that at most one of a unit's open and close cells stays
            // lit.
            if (FPCStateTest[0].State == FPCstate.Opened || FPCStateTest[0].State == FPCstate.Opening)
            {
                FPCResultsTest[3].StateFPC1 = 0;
            }

            if (FPCStateTest[0].State == FPCstate.Closed || FPCStateTest[0].State == FPCstate.Closing)
            {
                FPCResultsTest[2].StateFPC1 = 0;
            }

            if (FPCStateTest[1].State == FPCstate.Opened)
            {
                FPCResultsTest[2].StateFPC2 = 3;
            }
            else if (FPCStateTest[1].State == FPCstate.Opening)
            {
                FPCResultsTest[2].StateFPC2 = !_blink ? 3 : 0;
            }

            if (FPCStateTest[1].State == FPCstate.Closed)
            {
                FPCResultsTest[3].StateFPC2 = 3;
            }
            else if (FPCStateTest[1].State == FPCstate.Closing)
            {
                FPCResultsTest[3].StateFPC2 = !_blink ? 3 : 0;
            }

            if (FPCStateTest[1].State == FPCstate.Opened || FPCStateTest[1].State == FPCstate.Opening)
            {
                FPCResultsTest[3].StateFPC2 = 0;
            }

            if (FPCStateTest[1].State == FPCstate.Closed || FPCStateTest[1].State == FPCstate.Closing)
            {
                FPCResultsTest[2].StateFPC2 = 0;
            }

            if (FPCStateTest[2].State == FPCstate.Opened)
            {
                FPCResultsTest[2].StateFPC3 = 3;
            }
            else if (FPCStateTest[2].State == FPCstate.Opening)
            {
                FPCResultsTest[2].StateFPC3 = !_blink ? 3 : 0;
            }

            if (FPCStateTest[2].State == FPCstate.Closed)
            {
                FPCResultsTest[3].StateFPC3 = 3;
            }
            else if (FPCStateTest[2].State == FPCstate.Closing)
            {
                FPCResultsTest[3].StateFPC3 = !_blink ? 3 : 0;
            }

            if (FPCStateTest[2].State == FPCstate.Opened || FPCStateTest[2].State == FPCstate.Opening)
            {
                FPCResultsTest[3].StateFPC3 = 0;
            }

            if (FPCStateTest[2].State == FPCstate.Closed || FPCStateTest[2].State == FPCstate.Closing)
            {
                FPCResultsTest[2].StateFPC3 = 0;
            }

            if (FPCStateTest[3].State == FPCstate.Opened)
            {
                FPCResultsTest[2].StateFPC4 = 3;
            }
            else if (FPCStateTest[3].State == FPCstate.Opening)
            {
                FPCResultsTest[2].StateFPC4 = !_blink ? 3 : 0;
            }

            if (FPCStateTest[3].State == FPCstate.Closed)
            {
                FPCResultsTest[3].StateFPC4 = 3;
            }
            else if (FPCStateTest[3].State == FPCstate.Closing)
            {
                FPCResultsTest[3].StateFPC4 = !_blink ? 3 : 0;
            }

            if (FPCStateTest[3].State == FPCstate.Opened || FPCStateTest[3].State == FPCstate.Opening)
            {
                FPCResultsTest[3].StateFPC4 = 0;
            }

            if (FPCStateTest[3].State == FPCstate.Closed || FPCStateTest[3].State == FPCstate.Closing)
            {
                FPCResultsTest[2].StateFPC4 = 0;
            }
            #endregion

            // Before the timer has fired, Stepped comes only from SetCurrentState while a test is
            // active. After that, every status update raises it.
            if (_istimerrun == false)
            {
                SetCurrentState();
            }
            else
            {
                RaiseStepped();
            }

            // Because the blink phase changes per status update, the flashing rate follows the
            // device's update rate.
            _blink = !_blink;

            // The row objects are changed in place, so the notice is raised for the whole list.
            RaisePropertyChanged("FPCResultsTest");
        }
    }
}
