/*
 * Builds the DI1 override-mode selector by giving the base manager twelve DigitalInput1Kind values
 * in a fixed order, a function that maps each value to a localized title, and an IsEnabled flag.
 * The order matters because ExternalOverrideSettingsViewModel removes and flags items by position.
 * Indexes 8 and 9 hold Kitchen1 and Kitchen2, and 10 and 11 hold Userdefined1 and Userdefined2.
 */
using Valbetra.Dornezo.Configurator.Properties;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
	/// <summary>
	/// Представляет менеджер <see cref="Di1ItemViewModel"/> и состояния изменения свойств.
	/// </summary>
	public class Di1ViewModelManager  : EnumViewModelManager<DigitalInput1Kind, Di1ItemViewModel>
	{
		/// <summary>
		/// The base constructor sets Selected only to a listed item equal to the -1 cast passed
		/// here, so the manager can start with nothing selected.
		/// </summary>
		public Di1ViewModelManager() : 
			base(
				(DigitalInput1Kind)(-1), 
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
						 DigitalInput1Kind.Userdefined2,

					},
				value =>
					{
						// Fan steps, smoke alarm and high water level take titles from
						// ResourcesUniq, the rest from Properties.Resources; every listed value
						// has a case, so ToString is reached only for a value without one.
						switch (value)
						{
							case DigitalInput1Kind.FanStepZero:
								return ResourcesUniq.SettingsTab_ExtOver_FanStepZero;
							case DigitalInput1Kind.FanStepOne:
								return ResourcesUniq.SettingsTab_ExtOver_FanStepOne;
							case DigitalInput1Kind.FanStepTwo:
								return ResourcesUniq.SettingsTab_ExtOver_FanStepTwo;
							case DigitalInput1Kind.FanStepThree:
								return ResourcesUniq.SettingsTab_ExtOver_FanStepThree;
							case DigitalInput1Kind.FanStepFour:
								return ResourcesUniq.SettingsTab_ExtOver_FanStepFour;
							case DigitalInput1Kind.SmokeAlarm:
								return ResourcesUniq.SettingsTab_ExtOver_SmokeAlarm;
							case DigitalInput1Kind.HigWaterLevel:
								return ResourcesUniq.SettingsTab_ExtOver_HighWaterLevel;
							case DigitalInput1Kind.SafetyShutdown:
								return Properties.Resources.SettingsTab_ExtOver_SafetyShutdown;
							case DigitalInput1Kind.Kitchen1:
								return Properties.Resources.SettingsTab_ExtOver_Kitchen1;
							case DigitalInput1Kind.Kitchen2:
								return Properties.Resources.SettingsTab_ExtOver_Kitchen2;
							case DigitalInput1Kind.Userdefined1:
								return Properties.Resources.SettingsTab_ExtOver_Userdefined1;
							case DigitalInput1Kind.Userdefined2:
								return Properties.Resources.SettingsTab_ExtOver_Userdefined2;
							default:
								return value.ToString();
						}
					})
		{
			// Writes the field, not the property, so construction raises no IsEnabled
			// notification.
			this.isEnabled = true;
		}

		private bool isEnabled;
		public bool IsEnabled
		{
			get
			{
				return this.isEnabled;
			}
			// Notifies on every assignment, even when the value is unchanged.
			set
			{
				this.isEnabled = value;
				this.RaisePropertyChanged("IsEnabled");
			}
		}

	}
}
