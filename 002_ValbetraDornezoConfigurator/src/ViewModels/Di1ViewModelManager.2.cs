/*
 * Supplies the choice list for digital input 1: twelve selectable input kinds with localized
 * titles, NotUsed passed to the generic enum manager ahead of the list, and an IsEnabled flag for
 * binding. The base manager receives GetTitle and uses it for each kind's display text.
 */
using Valbetra.Dornezo.Configurator.Properties;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public class Di1ViewModelManager : EnumViewModelManager<DigitalInput1Kind, Di1ItemViewModel>
    {
        /// <summary>
        /// Set to true in the constructor; this class changes it only through the IsEnabled setter.
        /// </summary>
        private bool isEnabled;

        /// <summary>
        /// NotUsed is passed apart from the twelve listed kinds, and GetTitle is handed to the base
        /// for display text.
        /// </summary>
        public Di1ViewModelManager()
            : base(
                DigitalInput1Kind.NotUsed,
                new[]
                {
                    DigitalInput1Kind.FanStepZero,
                    DigitalInput1Kind.FanStepOne,
                    DigitalInput1Kind.FanStepTwo,
                    DigitalInput1Kind.FanStepThree,
                    DigitalInput1Kind.FanStepFour,
                    DigitalInput1Kind.SmokeAlarm,
                    DigitalInput1Kind.HigWaterLevel,
                    DigitalInput1Kind.SafetyShutdown,
                    DigitalInput1Kind.Kitchen1,
                    DigitalInput1Kind.Kitchen2,
					DigitalInput1Kind.Userdefined1,
					DigitalInput1Kind.Userdefined2
                }, GetTitle)
        {
            isEnabled = true;
        }

        /// <summary>
        /// Maps each of the twelve listed kinds to its resource string. Any other kind, such as
        /// NotUsed, falls to the default case and shows its enum name.
        /// </summary>
        private static string GetTitle(DigitalInput1Kind value)
        {
            switch (value)
            {
                case DigitalInput1Kind.FanStepZero:
                    return Resources.SettingsTab_ExtOver_FanStepZero;
                case DigitalInput1Kind.FanStepOne:
                    return Resources.SettingsTab_ExtOver_FanStepOne;
                case DigitalInput1Kind.FanStepTwo:
                    return Resources.SettingsTab_ExtOver_FanStepTwo;
                case DigitalInput1Kind.FanStepThree:
                    return Resources.SettingsTab_ExtOver_FanStepThree;
                case DigitalInput1Kind.FanStepFour:
                    return Resources.SettingsTab_ExtOver_FanStepFour;
                case DigitalInput1Kind.SmokeAlarm:
                    return Resources.SettingsTab_ExtOver_SmokeAlarm;
                case DigitalInput1Kind.HigWaterLevel:
                    return Resources.SettingsTab_ExtOver_HighWaterLevel;
                case DigitalInput1Kind.SafetyShutdown:
                    return Resources.SettingsTab_ExtOver_SafetyShutdown;
                case DigitalInput1Kind.Kitchen1:
                    return Resources.SettingsTab_ExtOver_Kitchen1;
                case DigitalInput1Kind.Kitchen2:
                    return Resources.SettingsTab_ExtOver_Kitchen2;
                case DigitalInput1Kind.Userdefined1:
                    return Resources.SettingsTab_ExtOver_Userdefined1;
                case DigitalInput1Kind.Userdefined2:
                    return Resources.SettingsTab_ExtOver_Userdefined2;
                default:
                    return value.ToString();
            }
        }

        /// <summary>
        /// Raises PropertyChanged on every set, even when the value does not change.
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
