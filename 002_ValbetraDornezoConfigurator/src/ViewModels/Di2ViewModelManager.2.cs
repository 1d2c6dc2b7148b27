/*
 * Builds the selectable list of DigitalInput2Kind values with localized titles and adds an
 * IsEnabled flag that bound views can watch.
 */
namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public class Di2ViewModelManager : EnumViewModelManager<DigitalInput2Kind, Di2ItemViewModel>
    {
        private bool isEnabled;

        /// <summary>
        /// The initial selection None is not in the list, so the base constructor finds no match
        /// and Selected stays null until something selects a value.
        /// </summary>
        public Di2ViewModelManager()
            : base(DigitalInput2Kind.None, new[]
            {
                DigitalInput2Kind.FanStepZero,
                DigitalInput2Kind.FanStepOne,
                DigitalInput2Kind.FanStepTwo,
                DigitalInput2Kind.FanStepThree,
                DigitalInput2Kind.FanStepFour,
                DigitalInput2Kind.SmokeAlarm,
                DigitalInput2Kind.HigWaterLevel,
                DigitalInput2Kind.SafetyShutdown,
                DigitalInput2Kind.Kitchen1,
                DigitalInput2Kind.Kitchen2,
                DigitalInput2Kind.Userdefined1,
                DigitalInput2Kind.Userdefined2
            }, GetTitle)
        {
            // The field is set directly, so construction raises no notification.
            isEnabled = true;
        }

        /// <summary>
        /// Each listed kind maps to its resource string. Any other value, such as None, falls back
        /// to the enum name from ToString.
        /// </summary>
        private static string GetTitle(DigitalInput2Kind value)
        {
            switch (value)
            {
                case DigitalInput2Kind.FanStepZero:
                    return Properties.Resources.SettingsTab_ExtOver_FanStepZero;
                case DigitalInput2Kind.FanStepOne:
                    return Properties.Resources.SettingsTab_ExtOver_FanStepOne;
                case DigitalInput2Kind.FanStepTwo:
                    return Properties.Resources.SettingsTab_ExtOver_FanStepTwo;
                case DigitalInput2Kind.FanStepThree:
                    return Properties.Resources.SettingsTab_ExtOver_FanStepThree;
                case DigitalInput2Kind.FanStepFour:
                    return Properties.Resources.SettingsTab_ExtOver_FanStepFour;
                case DigitalInput2Kind.SmokeAlarm:
                    return Properties.Resources.SettingsTab_ExtOver_SmokeAlarm;
                case DigitalInput2Kind.HigWaterLevel:
                    return Properties.Resources.SettingsTab_ExtOver_HighWaterLevel;
                case DigitalInput2Kind.SafetyShutdown:
                    return Properties.Resources.SettingsTab_ExtOver_SafetyShutdown;
                case DigitalInput2Kind.Kitchen1:
                    return Properties.Resources.SettingsTab_ExtOver_Kitchen1;
                case DigitalInput2Kind.Kitchen2:
                    return Properties.Resources.SettingsTab_ExtOver_Kitchen2;
                case DigitalInput2Kind.Userdefined1:
                    return Properties.Resources.SettingsTab_ExtOver_Userdefined1;
                case DigitalInput2Kind.Userdefined2:
                    return Properties.Resources.SettingsTab_ExtOver_Userdefined2;
                default:
                    return value.ToString();
            }
        }

        /// <summary>
        /// The setter notifies on every assignment, even when the value is unchanged.
        /// </summary>
        public bool IsEnabled
        {
            get { return isEnabled; }
            set
            {
                isEnabled = value;
                RaisePropertyChanged("IsEnabled");
            }
        }
    }
}
