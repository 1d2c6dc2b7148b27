/*
 * Offers the two fireplace choices, NotPresent and Present, with localized titles, starting with
 * NotPresent selected. It builds on the generic enum manager, so selection, notifications and the
 * Changed event come from there.
 */
using System;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public class FireplaceViewModelManager : EnumViewModelManager<FireplaceInHouse, FireplaceItemViewModel>
    {
        public FireplaceViewModelManager()
            : base(FireplaceInHouse.NotPresent,
                new[] 
                { 
                    FireplaceInHouse.NotPresent, 
                    FireplaceInHouse.Present 
                }, GetTitle)
        {

        }

        /// <summary>
        /// Any value other than the two listed throws. The constructor passes only those two, so
        /// building the list never reaches the throw.
        /// </summary>
        private static string GetTitle(FireplaceInHouse value)
        {
            switch (value)
            {
                case FireplaceInHouse.NotPresent:
                    return Properties.Resources.SettingsTab_House_FareplaseNotPresent;
                case FireplaceInHouse.Present:
                    return Properties.Resources.SettingsTab_House_FareplasePresent;
                default:
                    throw new ArgumentOutOfRangeException("value");
            }
        }
    }
}
