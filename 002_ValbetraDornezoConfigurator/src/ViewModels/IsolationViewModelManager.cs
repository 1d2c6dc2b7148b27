/*
 * Builds the house isolation choice list from Unknown, Good and Poor with localized titles, and
 * adds a bindable IsEnabled flag.
 */
using Valbetra.Dornezo.Configurator.Properties;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public class IsolationViewModelManager : EnumViewModelManager<IsolationOfHouseKind, IsolationItemViewModel>
    {
        /// <summary>
        /// Starts true in the constructor; the setter raises IsEnabled even when the value is
        /// unchanged.
        /// </summary>
        private bool isEnabled;

        public IsolationViewModelManager()
            : base(IsolationOfHouseKind.Unknown, new[]
                {
                    IsolationOfHouseKind.Good,
                    IsolationOfHouseKind.Poor
                }, GetTitle)
        {
            isEnabled = true;
        }

        public bool IsEnabled
        {
            get { return isEnabled; }
            set {
                isEnabled = value;
                RaisePropertyChanged("IsEnabled");
            }
        }

        /// <summary>
        /// Good and Poor come from ResourcesUniq; any other value, such as Unknown, shows its enum
        /// name.
        /// </summary>
        private static string GetTitle(IsolationOfHouseKind value)
        {
            switch (value)
            {
                case IsolationOfHouseKind.Good:
                    return ResourcesUniq.SettingsTab_House_IsolationGood;
                case IsolationOfHouseKind.Poor:
                    return ResourcesUniq.SettingsTab_House_IsolationPoor;
                default:
                    return value.ToString();
            }
        }
    }
}
