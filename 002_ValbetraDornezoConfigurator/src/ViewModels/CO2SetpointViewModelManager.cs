/*
 * Supplies the set-point levels Low, Medium and High, in that order, with None passed to the base
 * separately, and maps each level to a localized resource title for display.
 */
using Valbetra.Dornezo.Configurator.Properties;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public class CO2SetpointViewModelManager : EnumViewModelManager<VocSetPointKind, VocSetpointItemViewModel>
    {
        public CO2SetpointViewModelManager() :
            base(VocSetPointKind.None,
            new[]
            {
                VocSetPointKind.Low,
                VocSetPointKind.Medium,
                VocSetPointKind.High,
            }, GetTitle)
        { }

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
                    // Any other value, such as None, is shown by its enum name.
                    return value.ToString();
            }
        }
    }
}
