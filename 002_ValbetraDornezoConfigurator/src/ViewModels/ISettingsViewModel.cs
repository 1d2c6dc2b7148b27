/*
 * Settings screen contract made of per-topic view models, such as afterheat, bypass, defrost, fire
 * damper, house, network, night mode and the week program editor. SettingParts lists the parts and
 * CurrentSettingPart holds the chosen one. SetDepending passes in the DataManager. Parameter
 * traffic leaves through events: LoadRequest names the parameters to read, SaveRequest and
 * RestoreToDefaults carry enumerables of ParameterRawData, and LoadWp11Request and SaveWp11Request
 * carry no data.
 */
using System;
using System.Collections.Generic;
using Valbetra.Dornezo.Configurator.Policy;
using Valbetra.Dornezo.Rtdb.Models;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public interface ISettingsViewModel : ICitizen, Core.IObserver
    {
        AfterheatSettingsViewModel Afterheat { get; }

        AutoSetpointSettingsViewModel AutoSetpoint { get; }

        BypassSettingsViewModel Bypass { get; }

        ComfortTemperatureViewModel ComfortTemperature { get; }

        DefrostSettingsViewModel Defrost { get; }

        ExternalOverrideSettingsViewModel ExternalOverride { get; }

        FireDumperViewModel FireDumper { get; }

        HouseSettingsViewModel House { get; }

        IBoardInfoViewModal BoardInfoViewModal { get; }


        System.Windows.Input.ICommand LoadSettingsCommand { get; }

        System.Windows.Input.ICommand ResetSettingsCommand { get; }

        System.Windows.Input.ICommand SaveSettingsCommand { get; }

        IEnumerable<SettingPartViewModel> SettingParts { get; }

        NetworkSettingsViewModel NetworkSettingsViewModel { get; }

        NightModeViewModal NightMode { get; }

        SettingPartViewModel CurrentSettingPart { get; set; }

        WeekProgramEditorViewModel WeekProgramEditorViewModel { get; }

        #region Events

        event Action<IEnumerable<Rtdb.ParameterNames>> LoadRequest;

        event Action LoadWp11Request;

        /// <summary>
        /// Carries a SettingPartViewModel, so a handler gets the part without reading
        /// CurrentSettingPart.
        /// </summary>
        event Action<SettingPartViewModel> PartChanged;

        /// <value>Возврат установок к значениям по умолчанию.</value>
        event Action<IEnumerable<ParameterRawData>> RestoreToDefaults;

        /// <value>Запрос на сохранение данных.</value>
        event Action<IEnumerable<ParameterRawData>> SaveRequest;

        event Action SaveWp11Request;

        #endregion

        #region Methods

        void SetDepending(Models.DataManager dataManager);

        void UpdateList();

        /// <summary>
        /// An event even though it sits in the Methods region; it carries a ParameterRawData array
        /// rather than the enumerable used by SaveRequest.
        /// </summary>
        event Action<ParameterRawData[]> WriteRequest;

        #endregion

    }


}
