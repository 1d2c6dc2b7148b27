/*
 * Supplies the VOC set-point kinds Low, Medium and High, with their localized titles, to the
 * generic EnumViewModelManager.
 */
using Valbetra.Dornezo.Configurator.Models;
using Valbetra.Dornezo.Configurator.Properties;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public class CO2SetpointViewModelManager : EnumViewModelManager<VocSetPointKind, VocSetpointItemViewModel>
    {
        /// <summary>
        /// GetTitle is handed to the base as the function that names each kind.
        /// </summary>
        public CO2SetpointViewModelManager() : base((VocSetPointKind)(-1), new[] { VocSetPointKind.Low, VocSetPointKind.Medium, VocSetPointKind.High }, GetTitle)
        {
        }

        /// <summary>
        /// The three listed kinds get their resource strings; any other value falls back to
        /// ToString, which gives the enum name, or the number when the value has no name.
        /// </summary>
        private static string GetTitle(VocSetPointKind value)
        {
            switch (value)
            {
                case VocSetPointKind.Low:
                    return Resources.SettingsTab_Autosetpoint_VocSetpointLow;
                case VocSetPointKind.Medium:
                    return Resources.SettingsTab_Autosetpoint_VocSetpointMedium;
                case VocSetPointKind.High:
                    return Resources.SettingsTab_Autosetpoint_VocSetpointHigh;
                default:
                    return value.ToString();
            }
        }
    }
}
