/*
 * Declares what a board-information view model offers to its views and its owner. It exposes board
 * readings such as the clock, serial number, run time and remaining filter time, and editable
 * settings such as the name, time zone, unit type and demo mode. It also offers reset commands and
 * methods, and events through which it reports changes and asks the owner to load or save
 * parameters. Implementers also take on IRtdbDependent, IRtdbUpdates, ICitizen and IObserver.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Valbetra.Dornezo.Configurator.Models;
using Valbetra.Dornezo.Configurator.Policy;
using Valbetra.Dornezo.Core;
using Valbetra.Dornezo.Rtdb;
using Valbetra.Dornezo.Rtdb.Models;
using Ektos.Communication.Core;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public interface IBoardInfoViewModal : IRtdbDependent, IRtdbUpdates, ICitizen, IObserver
    {
        /// <summary>
        /// Системная дата на плате
        /// </summary>
        DateTime BoardDateTime { get; }

        /// <summary>
        /// This flag is read alongside BoardDateTime, and the contract leaves open how being in
        /// sync is judged.
        /// </summary>
        bool IsDataTimeSync { get; }

        /// <summary>
        /// Программа недели
        /// </summary>
        BaseWeekProgramViewModel CurrentProgram { get; }

        /// <summary>
        /// Серийный номер устройства
        /// </summary>
        string BoardSerialNumber { get; }

        /// <summary>
        /// Позиция
        /// </summary>
        string BoardName { get; set; }

        /// <summary>
        /// Период эксплуатации фильтра ПИ
        /// </summary>
        double FilterPeriod { get; set; }

        /// <summary>
        /// Тип установки
        /// </summary>
        BoardSystem CurrentBoard { get; set; }

        /// <summary>
        /// Часовой пояс
        /// </summary>
        TimeZoneInfo CurrentTimeZone { get; set; }

        /// <summary>
        /// Момент ввода в эксплуатацию
        /// </summary>
        DateTime StartExploitationDate { get; }

        /// <summary>
        /// Время наработки платы
        /// </summary>
        TimeSpan BoardWorkTime { get; }

        /// <summary>
        /// Время до истечения срока эксплуатации фильтра ПИ
        /// </summary>
        int FilterTime { get; set; }

        /// <summary> 
        /// Признак демо-режима
        /// </summary>
        bool DemoMode { get; set; }

        IComponentViewModel Hac1 { get; }

        IEnumerable<BaseWeekProgramViewModel> Programs { get; }

        NetworkSettingsViewModel NetworkSettingsViewModel { get; }

        /// <summary>
        /// A read-only wrapper, so consumers cannot add or remove the time zones offered next to
        /// the settable CurrentTimeZone.
        /// </summary>
        ReadOnlyCollection<TimeZoneInfo> TimeZones { get; }

        int ComponentsWitdh { get; }

        IEnumerable<BoardComponentViewModel> BoardComponents { get; }

        IEnumerable<BoardSystem> Boards { get; }

        IEnumerable<IComponentViewModel> Components { get; }
        IEnumerable<IComponentViewModel> Hac1Components { get; }

        ICommand ResetExploitationDateCommand { get; }

        ICommand ResetFilterTimeCommand { get; }

        ICommand DateTimeCommand { get; }

        bool IsWeekProgramState { get; }


        bool ShowMessage { get; set; }


        /// <summary>
        /// Unlike the ICommand properties above, these resets are plain methods, so callers invoke
        /// them from code rather than through binding.
        /// </summary>
        void OnResetBoardName();
        void OnResetSettings();
        void OnResetDayLightSaving();

        /// <summary>
        /// Yields ParameterRawData, the same element type that SaveRequest carries, so its result
        /// can be passed on in a save.
        /// </summary>
        IEnumerable<ParameterRawData> GetRtdbDataForUnitTypeTab();
        void UpdateTransportState(HardwarePeripheryState transportState);


        #region Tab "Unit Type"
        void UpdateProgramm11BySocial(HousingKind hk);
        void UpdateWeekProgramEditorDataFromBoard(DayProgramCollection wp11);
        void ResetSystemType();

        SplButtonViewModel SystemModeViewModel { get; }
        IComponentViewModel PreheaterBoardComponent { get; }
        IComponentViewModel ServoflowBoardComponent { get; }
        WeekProgramEditorViewModel WeekProgramEditorViewModel { get; }
        #endregion Tab "Unit Type"

        /// <summary>
        /// These events are the channel back to the owner: LoadRequest carries ParameterNames,
        /// SaveRequest carries ParameterRawData values, and each remaining event carries a single
        /// value or nothing.
        /// </summary>
        event Action<BoardSystem> BoardTypeChanged;
        /// <summary>
        /// Carries a uint rather than a DateTime like BoardDateTime, so subscribers do any
        /// conversion themselves.
        /// </summary>
        event Action<uint> DateTimeChanged;
        event Action<FanStepViewModel> FanSpeedMaxInDemandTempChanged;
        event Action<float> BypassTMaxChanged;
        event Action<float> BypassSummerTMaxChanged;

        /// <summary>
        /// These events carry no arguments, so subscribers read any state they need back from the
        /// view model.
        /// </summary>
        event Action ExploitationDateTimeReset;
        event Action ResetFilterTime;
        event Action<uint> MaxSpeedChanged;
        event Action<BoardBusinessLogicStates> ModeChanged;
        event Action<WeekProgramNumbers> WeekProgramChanged;
        event Action<IEnumerable<ParameterNames>> LoadRequest;
        event Action<IEnumerable<ParameterRawData>> SaveRequest;
        event Action<bool> UpdateChanged;

    }
}
