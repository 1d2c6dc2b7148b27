/*
 * Builds the housing choice list by handing the base manager Unknown, the two selectable kinds
 * NonSocial and Social, and a title function.
 */
using Valbetra.Dornezo.Configurator.Properties;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public class HousingViewModelManager : EnumViewModelManager<HousingKind, HousingItemViewModel>
    {
        public HousingViewModelManager()
            : base(HousingKind.Unknown, new[]
                {
                    HousingKind.NonSocial,
                    HousingKind.Social
                }, GetTitle)
        {
            
        }

        /// <summary>
        /// Maps Social and NonSocial to localized resource strings; any other value, such as
        /// Unknown, falls back to its enum name.
        /// </summary>
        private static string GetTitle(HousingKind value)
        {
            switch (value)
            {
                case HousingKind.Social:
                    return Resources.SettingsTab_House_HousingSocial;
                case HousingKind.NonSocial:
                    return Resources.SettingsTab_House_HousingNonSocial;
                default:
                    return value.ToString();
            }
        }
    }
}
