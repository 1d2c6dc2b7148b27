/*
 * Test screen contract: the board information, bypass, preheater and fire-damper test view models
 * and a list of TestPartViewModel sections, with PartChanged and LoadRequest.
 */
namespace Valbetra.Dornezo.Configurator.ViewModels
{
    using Valbetra.Dornezo.Configurator.Policy;
    using Valbetra.Dornezo.Core;
    using Valbetra.Dornezo.Configurator.Models;
    using Valbetra.Dornezo.Rtdb;
    using System;
    using System.Collections.Generic;

    public interface ITestViewModel : ICitizen, IObserver
    {
        void UpdateList();

        IBoardInfoViewModal BoardInfoViewModal { get; }
        BypassTestViewModel Bypass { get; }
        PreheatTestViewModel Preheater { get; }
        FireDamperTestViewModel FireDamper { get; }
        IEnumerable<TestPartViewModel> TestParts { get; }

        /// <summary>
        /// Mirrors ISettingsViewModel, with the same UpdateList, SetDepending, PartChanged and
        /// LoadRequest shapes.
        /// </summary>
        void SetDepending(DataManager dataManager);

        event Action<TestPartViewModel> PartChanged;

        event Action<IEnumerable<ParameterNames>> LoadRequest;
    }
}
