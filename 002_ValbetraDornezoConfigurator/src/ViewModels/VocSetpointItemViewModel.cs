/*
 * Provides the VOC setpoint choice list for the auto setpoint settings: the base manager gets the
 * value -1 cast to VocSetPointKind, the three kinds Low, Medium and High, and GetTitle to turn
 * each kind into a resource-based display title.
 */
using Valbetra.Dornezo.Configurator.Properties;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public class VocSetpointItemViewModel : EnumItemViewModel<VocSetPointKind>
    {
    }

    public class VocSetpointViewModelManager : EnumViewModelManager<VocSetPointKind, VocSetpointItemViewModel>
    {
        public VocSetpointViewModelManager() 
        	: base((VocSetPointKind) (-1), new[] {VocSetPointKind.Low, VocSetPointKind.Medium, VocSetPointKind.High}, GetTitle)
        {
        }

        /// <summary>
        /// Any value other than the three listed ones, including -1, falls back to the enum's
        /// ToString, which gives the number for a value that is not defined.
        /// </summary>
        static string GetTitle(VocSetPointKind value)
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
