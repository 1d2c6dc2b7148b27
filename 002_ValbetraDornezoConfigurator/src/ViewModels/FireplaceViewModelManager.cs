/*
 * Provides a two-value fireplace choice: the constructor passes NotPresent, a list of NotPresent
 * and Present, and GetTitle to the base enum manager. IsEnabled raises its change notice only on a
 * real change.
 */
using System;

using Valbetra.Dornezo.Configurator.Properties;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public class FireplaceItemViewModel : EnumItemViewModel<FireplaceInHouse>
    {
    }

    public class FireplaceViewModelManager : EnumViewModelManager<FireplaceInHouse, FireplaceItemViewModel>
    {
        /// <summary>
        /// Starts true until a caller sets it otherwise.
        /// </summary>
        private bool isEnabled = true;

        public FireplaceViewModelManager()
            : base(
                FireplaceInHouse.NotPresent,
                new[] { FireplaceInHouse.NotPresent, FireplaceInHouse.Present },
                GetTitle)
        {
        }

        public bool IsEnabled
        {
            get
            {
                return isEnabled;
            }
            set
            {
                if (isEnabled != value)
                {
                    isEnabled = value;
                    RaisePropertyChanged("IsEnabled");
                }
            }
        }

        /// <summary>
        /// Titles come from resource strings. Any value other than the two listed throws
        /// ArgumentOutOfRangeException, so a new FireplaceInHouse member needs a case here as well
        /// as a place in the constructor's list.
        /// </summary>
        private static string GetTitle(FireplaceInHouse value)
        {
            switch (value)
            {
                case FireplaceInHouse.NotPresent:
                    return Valbetra.Dornezo.Configurator.Properties.Resources.SettingsTab_House_FareplaseNotPresent;
                case FireplaceInHouse.Present:
                    return Valbetra.Dornezo.Configurator.Properties.Resources.SettingsTab_House_FareplasePresent;
                default:
                    throw new ArgumentOutOfRangeException(nameof(value));
            }
        }
    }
}
