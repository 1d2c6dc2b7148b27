/*
 * Settings screen contract: a list of SettingPartViewModel sections with a current one, a typed
 * view model for each settings area, and save, load and reset commands. Work leaves through
 * events: LoadRequest names the parameters to read, while SaveRequest, RestoreToDefaults and
 * WriteRequest carry raw values. The week-program editor has its own SaveWp11Request and
 * LoadWp11Request.
 */
namespace Valbetra.Dornezo.Configurator.ViewModels
{
    using Valbetra.Dornezo.Configurator.Models;
    using Valbetra.Dornezo.Configurator.Policy;
    using Valbetra.Dornezo.Core;
    using Valbetra.Dornezo.Rtdb;
    using Valbetra.Dornezo.Rtdb.Models;
    using System;
    using System.Collections.Generic;
    using System.Windows.Input;

    public interface ISettingsViewModel : ICitizen, IObserver
    {
        void UpdateList();

        IBoardInfoViewModal BoardInfoViewModal { get; }

        NetworkSettingsViewModel NetworkSettingsViewModel { get; }

        WeekProgramEditorViewModel WeekProgramEditorViewModel { get; }
        IEnumerable<SettingPartViewModel> SettingParts { get; }

        /// <summary>
        /// The setter is public, so the view can change the section; PartChanged carries a
        /// SettingPartViewModel of the same type.
        /// </summary>
        SettingPartViewModel CurrentSettingPart { get; set; }

        AfterheatSettingsViewModel Afterheat { get; }
        HouseSettingsViewModel House { get; }
        BypassSettingsViewModel Bypass { get; }
        AutoSetpointSettingsViewModel AutoSetpoint { get; }
        DefrostSettingsViewModel Defrost { get; }
        ExternalOverrideSettingsViewModel ExternalOverride { get; }
        NightModeViewModal NightMode { get; }
        FireDumperViewModel FireDumper { get; }
        ComfortTemperatureViewModel ComfortTemperature { get; }

        ICommand SaveSettingsCommand { get; }

        ICommand LoadSettingsCommand { get; }
        ICommand ResetSettingsCommand { get; }

        void SetDepending(DataManager dataManager);

        /// <summary>
        /// SaveRequest and RestoreToDefaults take any IEnumerable, whereas WriteRequest takes an
        /// array, so only the latter fixes the count up front.
        /// </summary>
        event Action<IEnumerable<ParameterRawData>> SaveRequest;

        event Action SaveWp11Request;

        event Action LoadWp11Request;

        event Action<SettingPartViewModel> PartChanged;

        event Action<IEnumerable<ParameterNames>> LoadRequest;
        event Action<IEnumerable<ParameterRawData>> RestoreToDefaults;

        event Action<ParameterRawData[]> WriteRequest;
    }
}
