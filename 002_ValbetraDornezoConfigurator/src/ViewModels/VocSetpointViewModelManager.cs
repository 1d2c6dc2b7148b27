/*
 * Supplies VOC setpoint choices to an enum-based view model manager: ToBeSet is passed as the
 * base's first value, Low, Medium and High as the choices, and GetTitle gives each a localized
 * title.
 */
using System;

using Valbetra.Dornezo.Rtdb;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public class VocSetpointViewModelManager : EnumViewModelManager<VocSetPointKind, VocSetpointItemViewModel>
    {
        #region Constructors

        public VocSetpointViewModelManager()
            : base(VocSetPointKind.ToBeSet,
                    new[] { VocSetPointKind.Low, VocSetPointKind.Medium, VocSetPointKind.High },
                    GetTitle)
        {
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Kinds other than Low, Medium and High, ToBeSet included, fall back to the enum member's
        /// name.
        /// </summary>
        private static String GetTitle(VocSetPointKind value)
        {
            switch (value)
            {
                case VocSetPointKind.Low:
                    return Properties.Resources.SettingsTab_Autosetpoint_VocSetpointLow;

                case VocSetPointKind.Medium:
                    return Properties.Resources.SettingsTab_Autosetpoint_VocSetpointMedium;

                case VocSetPointKind.High:
                    return Properties.Resources.SettingsTab_Autosetpoint_VocSetpointHigh;

                default:
                    return value.ToString();
            }
        }

        #endregion Methods
    }
}
