/*
 * Builds the DI2 selector the same way as the DI1 one, with twelve DigitalInput2Kind values in a
 * fixed order and one localized title for each. Positions 8 to 11 are Kitchen1, Kitchen2,
 * Userdefined1 and Userdefined2, which ExternalOverrideSettingsViewModel relies on when it trims
 * or flags the list.
 */
using Valbetra.Dornezo.Configurator.Properties;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
	/// <summary>
	/// Представляет менеджер <see cref="Di2ItemViewModel"/> и состояния изменения свойств.
	/// </summary>
	public class Di2ViewModelManager : EnumViewModelManager<DigitalInput2Kind, Di2ItemViewModel>
	{
		/// <summary>
		/// Selected is set only if a listed value equals the -1 cast, so it may remain unset after
		/// construction.
		/// </summary>
		public Di2ViewModelManager() : 
			base(
				(DigitalInput2Kind)(-1), 
				new[]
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
						DigitalInput2Kind.Userdefined2,

					},
				value =>
					{
						// The first seven titles come from ResourcesUniq and the last five from
						// Properties.Resources; the ToString fallback is reached only by a value
						// with no case here.
						switch (value)
						{
							case DigitalInput2Kind.FanStepZero:
								return ResourcesUniq.SettingsTab_ExtOver_FanStepZero;
							case DigitalInput2Kind.FanStepOne:
								return ResourcesUniq.SettingsTab_ExtOver_FanStepOne;
							case DigitalInput2Kind.FanStepTwo:
								return ResourcesUniq.SettingsTab_ExtOver_FanStepTwo;
							case DigitalInput2Kind.FanStepThree:
								return ResourcesUniq.SettingsTab_ExtOver_FanStepThree;
							case DigitalInput2Kind.FanStepFour:
								return ResourcesUniq.SettingsTab_ExtOver_FanStepFour;
							case DigitalInput2Kind.SmokeAlarm:
								return ResourcesUniq.SettingsTab_ExtOver_SmokeAlarm;
							case DigitalInput2Kind.HigWaterLevel:
								return ResourcesUniq.SettingsTab_ExtOver_HighWaterLevel;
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
					})
		{
			// Assigned through the field so no notification fires during construction.
			this.isEnabled = true;
		}

		private bool isEnabled;
		public bool IsEnabled
		{
			get
			{
				return this.isEnabled;
			}
			// Raises IsEnabled on every set, changed or not.
			set
			{
				this.isEnabled = value;
				this.RaisePropertyChanged("IsEnabled");
			}
		}
	}
}
