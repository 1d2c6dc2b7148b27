/*
 * Declares the board-information contract that IMainTabViewModel, ISettingsViewModel and
 * ITestViewModel all expose: the selected board system, its components, the board clock and time
 * zone, the exploitation dates, the mode and the week programs. Changes go out through events such
 * as ModeChanged, DateTimeChanged, MaxSpeedChanged, WeekProgramChanged and BoardTypeChanged, each
 * carrying its new value. Board state comes back in through UpdateWeekProgramEditorDataFromBoard,
 * UpdateProgramm11BySocial and the inherited IRtdbUpdates members.
 */
namespace Valbetra.Dornezo.Configurator.ViewModels
{
    using System.Collections.Generic;
    using Valbetra.Dornezo.Configurator.Models;
    using Valbetra.Dornezo.Configurator.Policy;
    using Valbetra.Dornezo.Rtdb.Models;
    using System.Collections.ObjectModel;
    using System;
    using System.Windows.Input;

    public interface IBoardInfoViewModal : IRtdbDependent, IRtdbUpdates, ICitizen
    {
        /// <summary>
        /// The setter is public, so any holder of this contract can switch the board;
        /// BoardTypeChanged carries a BoardSystem of the same type.
        /// </summary>
        BoardSystem CurrentBoard { get; set; }

        IEnumerable<BoardComponentViewModel> BoardComponents { get; }
        IEnumerable<IComponentViewModel> Components { get; }

        int ComponentsWitdh { get; }
        IEnumerable<IComponentViewModel> Hac1Components { get; }

        IComponentViewModel ServoflowBoardComponent { get; }

        IComponentViewModel PreheaterBoardComponent { get; }

        IComponentViewModel Hac1 { get; }

        IEnumerable<ParameterRawData> GetRtdbDataForUnitTypeTab();

        ReadOnlyCollection<TimeZoneInfo> TimeZones { get; }

        DateTime BoardDateTime { get; }

        TimeSpan BoardWorkTime { get; }

        DateTime StartExploitationDate { get; }

        bool IsDataTimeSync { get; }

        bool DemoMode { get; set; }

        TimeZoneInfo CurrentTimeZone { get; set; }

        string BoardName { get; set; }

        string BoardSerialNumber { get; }

        ICommand DateTimeCommand { get; }

        ICommand ResetExploitationDateCommand { get; }

        SplButtonViewModel SystemModeViewModel { get; }

        /// <summary>
        /// HousingKind has exactly two members, Social and NonSocial, so the caller picks one of
        /// two variants.
        /// </summary>
        void UpdateProgramm11BySocial(HousingKind hk);

        BaseWeekProgramViewModel CurrentProgram { get; }

        IEnumerable<BaseWeekProgramViewModel> Programs { get; }

        IEnumerable<BoardSystem> Boards { get; }

        bool IsWeekProgramState { get; }

        event System.Action<BoardBusinessLogicStates> ModeChanged;

        /// <summary>
        /// The new date-time travels as a uint, not a DateTime, so handlers must convert it
        /// themselves.
        /// </summary>
        event System.Action<uint> DateTimeChanged;

        event System.Action ResetFilterTime;

        event System.Action<uint> MaxSpeedChanged;

        event System.Action<WeekProgramNumbers> WeekProgramChanged;

        event System.Action<BoardSystem> BoardTypeChanged;

        /// <summary>
        /// These reset methods take no arguments and return nothing, so their effects show only
        /// through properties and events such as ExploitationDateTimeReset.
        /// </summary>
        void OnResetSettings();

        void OnResetBoardName();

        void OnResetDayLightSaving();

        event System.Action ExploitationDateTimeReset;

        void ResetSystemType();

        WeekProgramEditorViewModel WeekProgramEditorViewModel { get; }

        NetworkSettingsViewModel NetworkSettingsViewModel { get; }

        void UpdateWeekProgramEditorDataFromBoard(DayProgramCollection wp11);

        int FilterTime { get; set; }

        double FilterPeriod { get; set; }

        ICommand ResetFilterTimeCommand { get; }

        ICommand EditTimeCommand { get; }
    }
}
