/*
 * Drives the preheater section of the test tab. It mirrors several real-time database values into
 * bindable flags, texts and a progress bar, and turns three button commands into parameter writes.
 * SetDepending attaches lambdas to the DataManager handlers for test timeout, duty cycle, supply
 * temperature T2, test type and board components, so every state change arrives through those
 * callbacks. The commands build arrays of ParameterRawData and pass them to SetTestType, whose
 * subscriber does the actual write. Progress is derived from a countdown timeout against a fixed
 * maximum of 300, and uint.MaxValue marks a finished run.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Valbetra.Dornezo.Configurator.Models;
using Valbetra.Dornezo.Configurator.Policy;
using Valbetra.Dornezo.Configurator.Utils;
using Valbetra.Dornezo.Rtdb;
using Valbetra.Dornezo.Rtdb.Models;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using NLog;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    /// <summary>
    /// Модель представлений раздела вкладки "Тест" страницы настроек с функцией предварительного нагрева.
    /// </summary>
    public class PreheatTestViewModel : TestPartViewModel, IRtdbDependent, IRtdbUpdates
    {
        #region Константные атрибуты

        /// <summary>
        /// Custom numeric format: rounds to a whole number and appends '° C'.
        /// </summary>
        private const string DegreeFormat = "0° C";
        /// <summary>
        /// The % specifier multiplies by 100, which is why the duty cycle is divided by 100.0
        /// before formatting.
        /// </summary>
        private const string PercentFormat = "0 %";

        #endregion // константные атрибуты
        #region Атрибуты (поля)

        private readonly ICommand zeroPreheaterCommand;
        private readonly ICommand maxPreheaterCommand;
        private readonly ICommand endPreheaterTestCommand;

        private string preheaterState;
        private uint preheaterTestProgressMax;
        private uint preheaterTestProgress;

        private string preheaterSupply;

        private bool isEndTestEnable;
        private bool isTestPreparing;
        private bool isPreheaterEnable;
        private bool isMaxPower;
        private bool isMinPower;

        /// <summary>
        /// Raw codes of the PreheaterTestType parameter: 0 ends the test, 1 selects zero power and
        /// 101 selects maximum power.
        /// </summary>
        private enum PreheaterTestType
        {
            EndTest = 0,
            ZeroPower = 1,
            MaxPower = 101
        }

        #endregion // атрибуты
        #region Конструкторы

        /// <summary>
        /// The base constructor takes the preheater title resource, upper-cased, as the section
        /// title and allows settings reset.
        /// </summary>
        public PreheatTestViewModel() : base(CitizenId.TestPreheat, ResetSettingsAvailable.Allowed)
        {
            this.zeroPreheaterCommand = new RelayCommand(this.OnPreheaterZeroCommand);
            this.maxPreheaterCommand = new RelayCommand(this.OnPreheaterMaxCommand);
            this.endPreheaterTestCommand = new RelayCommand(this.OnPreheaterEndCommand);
        }

        #endregion // конструкторы
        #region Реализация интерфейса IRtdbDependent

        /// <summary>
        /// Установить зависимость по данным для ViewModel.
        /// </summary>
        /// <param name="dataManager">Менеджер данных.</param>
        public void SetDepending(DataManager dataManager)
        {
            // The timeout counts down, and progress is shown as the maximum minus the remaining
            // value. Tracing a fresh instance (maximum 0): a timeout of 300 sets the maximum to
            // 300; 250 then gives progress 50 and enables End; 0 gives progress 0 and disables
            // End.
            dataManager.PreheaterTestTimeout.Changed += () =>
            {
                // A timeout above the current maximum, or the finished marker, re-arms the bar at
                // 300 and keeps the previous progress value.
                if (this.PreheaterProgressMax < dataManager.PreheaterTestTimeout.Value || this.PreheaterProgressMax == uint.MaxValue)
                {
                    this.PreheaterProgressMax = 300;
                }
                else if (dataManager.PreheaterTestTimeout.Value < 300)
                {
                    // This branch runs only when the timeout is not above the maximum, so the uint
                    // subtraction cannot wrap. A timeout of 0 means no time remains and shows 0.
                    this.PreheaterTestProgress = dataManager.PreheaterTestTimeout.Value == 0 ? 0 : this.PreheaterProgressMax - dataManager.PreheaterTestTimeout.Value;
                }
                else
                {
                    // The maximum is only ever 0, 300 or uint.MaxValue, so this branch is reached
                    // only for a timeout of exactly 300 with maximum 300, which is the start of a
                    // run.
                    this.PreheaterTestProgress = 0U;
                }

                // Progress equal to the maximum marks the run as finished: progress becomes 0 and
                // the maximum becomes uint.MaxValue, which the next timeout turns back into 300.
                // With the initial maximum of 0, a first timeout of 0 also ends up here.
                if (this.PreheaterTestProgress == this.PreheaterProgressMax)
                {
                    this.PreheaterTestProgress = 0U;
                    this.PreheaterProgressMax = uint.MaxValue;
                }

                // End is allowed only while some progress is shown.
                this.IsEndTestEnable = this.PreheaterTestProgress != 0;
                // Preparing means the timeout is still above 300 and the A/B switch is in position
                // B.
                this.IsTestPreparing =
                    dataManager.PreheaterTestTimeout.Value > 300 &&
                    dataManager.SwitchAB.Value == SwicthAorBState.PositionB;
            };

            dataManager.PreheaterDutyCycle.Changed += () =>
            {
                // A duty cycle of 45 becomes 0.45 and is shown as '45 %'.
                this.PreheaterState = (dataManager.PreheaterDutyCycle.Value / 100.0).ToString(PercentFormat);
                // Only the end values 0 and 100 change the power flags; values in between keep the
                // last state.
                if (dataManager.PreheaterDutyCycle.Value == 0)
                {
                    this.IsMaxPower = false;
                    this.IsMinPower = true;
                }
                if (dataManager.PreheaterDutyCycle.Value == 100)
                {
                    this.IsMaxPower = true;
                    this.IsMinPower = false;
                }
            };

            dataManager.T2.Changed += () =>
            {
                this.PreheaterSupply = dataManager.T2.Value.ToString(DegreeFormat);
            };

            dataManager.PreheaterTestType.Changed += () =>
            {
                // Test type codes other than 1 and 101, including EndTest, leave the power flags
                // unchanged.
                PreheaterTestType pt = (PreheaterTestType)dataManager.PreheaterTestType.Value;
                switch (pt)
                {
                    case PreheaterTestType.ZeroPower:
                        this.IsMaxPower = false;
                        this.IsMinPower = true;
                        break;

                    case PreheaterTestType.MaxPower:
                        this.IsMaxPower = true;
                        this.IsMinPower = false;
                        break;
                }
            };

            dataManager.Components.Changed += () =>
            {
                // True when the board reports the IntPreheater component.
                this.IsPreheaterEnable = dataManager.Components.CheckComponent(BoardComponents.IntPreheater);
            };
        }

        #endregion // реализация интерфейса IRtdbDependent
        #region Реализация свойств интерфейса

        /// <summary>
        /// Команда выключения предварительного нагрева.
        /// </summary>
        public ICommand ZeroPreheaterCommand
        {
            get { return this.zeroPreheaterCommand; }
        }

        /// <summary>
        /// Команда включения максимального нагрева.
        /// </summary>
        public ICommand MaxPreheaterCommand
        {
            get { return this.maxPreheaterCommand; }
        }

        /// <summary>
        /// Команда завершения тестирования предварительного нагрева.
        /// </summary>
        public ICommand EndPreheaterTestCommand
        {
            get { return this.endPreheaterTestCommand; }
        }

        /// <summary>
        /// Флаг установлен, если функция нагрева включена инженерным меню.
        /// </summary>
        public bool IsPreheaterEnable
        {
            get { return this.isPreheaterEnable; }

            set
            {
                this.isPreheaterEnable = value;
                this.RaisePropertyChanged("IsPreheaterEnable");
            }
        }

        /// <summary>
        /// Разрешить окончание тестирования нагрева, если время тестирования не истекло.
        /// </summary>
        public bool IsEndTestEnable
        {
            get { return this.isEndTestEnable; }

            set
            {
                this.isEndTestEnable = value;
                this.RaisePropertyChanged("IsEndTestEnable");
            }
        }

        /// <summary>
        /// Флаг, указывающий, что установлен максимальный 
        /// режим работы предварительного нагрева.
        /// </summary>
        public bool IsMaxPower
        {
            get { return this.isMaxPower; }

            set
            {
                this.isMaxPower = value;
                this.RaisePropertyChanged("IsMaxPower");
            }
        }

        /// <summary>
        /// Флаг, указывающий, что установлен минимальный 
        /// режим работы предварительного нагрева.
        /// </summary>
        public bool IsMinPower
        {
            get { return this.isMinPower; }

            set
            {
                this.isMinPower = value;
                this.RaisePropertyChanged("IsMinPower");
            }
        }

        /// <summary>
        /// Флаг имет значение истина, если установлено положение B переключателя А/В и признаков тестирования калорифера.
        /// </summary>
        public bool IsTestPreparing
        {
            get { return this.isTestPreparing; }

            set
            {
                this.isTestPreparing = value;
                this.RaisePropertyChanged("IsTestPreparing");
            }
        }

        /// <summary>
        /// Текущее время теста предварительного нагрева.
        /// </summary>
        public uint PreheaterTestProgress
        {
            get { return this.preheaterTestProgress; }

            set
            {
                this.preheaterTestProgress = value;
                this.RaisePropertyChanged("PreheaterTestProgress");
            }
        }

        /// <summary>
        /// Максимальное время теста предварительного нагрева.
        /// </summary>
        public uint PreheaterProgressMax
        {
            get { return this.preheaterTestProgressMax; }

            set
            {
                this.preheaterTestProgressMax = value;
                this.RaisePropertyChanged("PreheaterProgressMax");
            }
        }

        /// <summary>
        /// Состояние функции предварительного нагрева.
        /// </summary>
        public string PreheaterState
        {
            get { return this.preheaterState; }

            set
            {
                this.preheaterState = value;
                this.RaisePropertyChanged("PreheaterState");
            }
        }

        /// <summary>
        /// Текущая температура перед калорифером.
        /// </summary>
        public string PreheaterSupply
        {
            get { return this.preheaterSupply; }

            set
            {
                this.preheaterSupply = value;
                this.RaisePropertyChanged("PreheaterSupply");
            }
        }

        #endregion // реализация свойств интерфейса
        #region Методы

        /// <summary>
        /// Метод возвращает параметры, от которых зависит тест функции предварительного нагрева.
        /// </summary>
        /// <returns>Параметры RTDB.</returns>
        public IEnumerable<ParameterNames> GetDependending()
        {
            // Declares PreheaterTestType as the RTDB parameter this section depends on.
            return new[] { ParameterNames.PreheaterTestType };
        }

        /// <summary>
        /// Метод возвращает пары параметрв и усилителя.
        /// </summary>
        /// <returns>Пары параметрв и усилителя.</returns>
        public IEnumerable<ParameterRawData> GetRtdbData()
        {
            // Returns null rather than an empty sequence; this section sends its writes through
            // SetTestType instead.
            return null;
        }

        #endregion // методы
        #region Обработка обытий

        /// <summary>
        /// Обработчик команды завершения тестирования нагрева.
        /// </summary>
        private void OnPreheaterEndCommand()
        {
            // Ending the test writes test type 0 and duty cycle 0 in one batch.
            ParameterRawData[] parameters =
            {
                new ParameterRawData(ParameterNames.PreheaterTestType, RtdbDataConverter.ToRaw((uint)PreheaterTestType.EndTest)),
                new ParameterRawData(ParameterNames.PreheaterDutyCycle, RtdbDataConverter.ToRaw(0u))
            };
            this.OnSetTestTypeRequest(parameters);
        }

        /// <summary>
        /// Обработчик команды включения минимального нагрева.
        /// </summary>
        private void OnPreheaterZeroCommand()
        {
            // Zero power writes test type 1 and also sets the duty cycle to 0.
            ParameterRawData[] parameters =
            {
                new ParameterRawData(ParameterNames.PreheaterTestType, RtdbDataConverter.ToRaw((uint)PreheaterTestType.ZeroPower)),
                new ParameterRawData(ParameterNames.PreheaterDutyCycle, RtdbDataConverter.ToRaw(0u))
            };
            this.OnSetTestTypeRequest(parameters);
        }

        /// <summary>
        /// Обработчик команды включения максимального нагрева.
        /// </summary>
        private void OnPreheaterMaxCommand()
        {
            // Maximum power writes only test type 101 and sends no duty cycle value. The flags
            // follow once the PreheaterTestType or PreheaterDutyCycle callback reports the new
            // state.
            ParameterRawData[] parameters =
            {
                new ParameterRawData(ParameterNames.PreheaterTestType, RtdbDataConverter.ToRaw((uint)PreheaterTestType.MaxPower))
            };
            this.OnSetTestTypeRequest(parameters);
        }

        #endregion // обработка событий
        #region Реализация события IRtdbUpdates

        /// <summary>
        /// Событие запрашивает малую запись для установки типа теста для функции предварительного нагрева.
        /// </summary>
        public event Action<IEnumerable<ParameterRawData>> SetTestType;

        /// <summary>
        /// Запросить малую запись для установки типа теста для функции предварительного нагрева.
        /// </summary>
        /// <param name="prmRawData">Пары параметрв и усилителя.</param>
        private void OnSetTestTypeRequest(IEnumerable<ParameterRawData> prmRawData)
        {
            // With no subscriber the parameters are dropped, so a command does nothing until
            // SetTestType has a handler.
            var handler = this.SetTestType;
            if (handler != null)
            {
                handler(prmRawData);
            }
        }

        #endregion // событие IRtdbUpdates
    }
}
