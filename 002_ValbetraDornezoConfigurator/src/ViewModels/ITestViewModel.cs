/*
 * Test screen contract with bypass, fire damper and preheater test view models and a list of test
 * parts, laid out like ISettingsViewModel. SetDepending passes in the DataManager, LoadRequest
 * names the parameters to read, and PartChanged carries the chosen TestPartViewModel.
 */
using System;
using System.Collections.Generic;
using Valbetra.Dornezo.Configurator.Models;
using Valbetra.Dornezo.Configurator.Policy;
using Valbetra.Dornezo.Rtdb.Models;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public interface ITestViewModel :  ICitizen, Core.IObserver
    {
        BypassTestViewModel Bypass { get; }

        FireDamperTestViewModel FireDamper { get; }

        IBoardInfoViewModal BoardInfoViewModal { get; }


        IEnumerable<TestPartViewModel> TestParts { get; }

        PreheatTestViewModel Preheater { get; }

        #region Events

        event Action<IEnumerable<Rtdb.ParameterNames>> LoadRequest;

        event Action<TestPartViewModel> PartChanged;

        #endregion

        #region Methods

        void SetDepending(DataManager dataManager);

        void UpdateList();

        #endregion

    }


}
