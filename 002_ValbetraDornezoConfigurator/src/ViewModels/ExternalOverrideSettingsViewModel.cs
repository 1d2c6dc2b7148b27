/*
 * Connects the DI1 and DI2 override-mode selectors to the data manager and returns their
 * selections as device parameters. SetDepending subscribes handlers. Mode changes select the
 * matching item, a fireplace count of 1 or 0 sets or clears FirePlaceIsPresent on the Kitchen
 * items of both lists, and a firmware change rebuilds both lists from full copies taken in the
 * constructor and sets version flags. GetRtdbData converts the selections to raw data, and OnReset
 * picks defaults or stored customer modes. Until a firmware change arrives, both lists keep all
 * twelve entries.
 */
namespace Valbetra.Dornezo.Configurator.ViewModels
{
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using Valbetra.Dornezo.Configurator.Models;
	using Valbetra.Dornezo.Configurator.Policy;
	using Valbetra.Dornezo.Core;
	using Valbetra.Dornezo.Rtdb;
	using Valbetra.Dornezo.Rtdb.Models;
	using Unity;
	using Properties;

	/// <summary>
	/// ViewModel для External Override.
	/// </summary>
	public class ExternalOverrideSettingsViewModel
		: SettingPartViewModel, IRtdbDependent, IRtdbUpdates
	{
		/// <summary>
		/// Resolved once in the constructor; OnReset reads the reset type and stored DI1/DI2 modes
		/// from its CustomerSettings.
		/// </summary>
		private readonly ISystemSettings systemSettings;

		/// <summary>
		/// Полный список элементов DI1 из конструктора менеджера.
		/// </summary>
		private readonly List<Di1ItemViewModel> allDi1Items;

		/// <summary>
		/// Полный список элементов DI2 из конструктора менеджера.
		/// </summary>
		private readonly List<Di2ItemViewModel> allDi2Items;

		/// <summary>
		/// Признак старой версии прошивки.
		/// </summary>
		private bool isOldVersion = true;

		/// <summary>
		/// Признак прошивки, версия 2.6.9.
		/// </summary>
		private bool isVersion269;

		/// <summary>
		/// Признак прошивки, версия 2.7.7.
		/// </summary>
		private bool isVersion277;
        
		/// <summary>
		/// Признак прошивки, версия 2.9.6.
		/// </summary>
		private bool isVersion296;

        /// <summary>
		/// Признак прошивки, версия 3.0.0.
		/// </summary>
		private bool isVersion300;

        /// <summary>
        /// Количество каминов.
        /// </summary>
        private int fireplacepresent;

        /// <summary>
		/// Initializes a new instance of the <see cref="ExternalOverrideSettingsViewModel"/> class.
		/// </summary>
		public ExternalOverrideSettingsViewModel()
			: base(CitizenId.SettingExternalOverride, ResetSettingsAvailable.Allowed)
		{
			this.systemSettings = InstanceManager.Container.Resolve<ISystemSettings>();

			// The managers must exist before the next lines copy their freshly built twelve-item
			// lists.
			this.DI1 = new Di1ViewModelManager();
			this.DI2 = new Di2ViewModelManager();
			// The copies keep every item after the live lists are trimmed, so each firmware
			// rebuild starts from the full set; they hold the same item objects, so
			// FirePlaceIsPresent flags set later persist.
			this.allDi1Items = new List<Di1ItemViewModel>(this.DI1.CollectionItems);
			this.allDi2Items = new List<Di2ItemViewModel>(this.DI2.CollectionItems);
		}

        /// <summary>
		/// Gets or sets a value indicating whether IsOldVersion.
		/// </summary>
		public bool IsOldVersion
		{
			get => this.isOldVersion;

			set
			{
				// Each version flag setter notifies only on a real change, so repeated assignments
				// in the firmware handler raise no extra events.
				if (this.isOldVersion != value)
				{
					this.isOldVersion = value;
					this.RaisePropertyChanged(nameof(IsOldVersion));
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether IsVersion269.
		/// </summary>
		public bool IsVersion269
		{
			get => this.isVersion269;

			set
			{
				if (this.isVersion269 != value)
				{
					this.isVersion269 = value;
					this.RaisePropertyChanged(nameof(IsVersion269));
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether IsVersion277.
		/// </summary>
		public bool IsVersion277
		{
			get => this.isVersion277;

			set
			{
				if (this.isVersion277 != value)
				{
					this.isVersion277 = value;
					this.RaisePropertyChanged(nameof(IsVersion277));
				}
			}
		}
		
		/// <summary>
		/// Gets or sets a value indicating whether IsVersion296.
		/// </summary>
		public bool IsVersion296
		{
			get => this.isVersion296;

			set
			{
				if (this.isVersion296 != value)
				{
					this.isVersion296 = value;
					this.RaisePropertyChanged(nameof(IsVersion296));
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether IsVersion300.
		/// </summary>
		public bool IsVersion300
		{
			get => this.isVersion300;

			set
			{
				if (this.isVersion300 != value)
				{
					this.isVersion300 = value;
					this.RaisePropertyChanged(nameof(IsVersion300));
				}
			}
		}

		/// <summary>
		/// Получает DI1.
		/// </summary>
		public Di1ViewModelManager DI1 { get; }

		/// <summary>
		/// Получает DI2.
		/// </summary>
		public Di2ViewModelManager DI2 { get; }

		/// <summary>
		/// Реакция на изменение данных.
		/// </summary>
		/// <param name="dataManager">Ссылка на DataManager.</param>
		public void SetDepending(DataManager dataManager)
		{
			// SetSelected picks the item equal to the cast raw value; if the current list lacks
			// it, selection and Changed stay untouched. It bypasses the Selected setter, so no
			// warning box appears and IsUserChanged is not set.
			dataManager.DI1OverrideUsingMode.Changed += () =>
			{
				this.DI1.SetSelected((DigitalInput1Kind)(int)dataManager.DI1OverrideUsingMode.Value);
			};

			dataManager.DI2OverrideUsingMode.Changed += () =>
			{
				this.DI2.SetSelected((DigitalInput2Kind)(int)dataManager.DI2OverrideUsingMode.Value);
			};

            dataManager.FireplacePresent.Changed += () =>
            {
                // Only a changed count acts; values other than 0 and 1 are stored but leave the
                // flags as they were, while the lists are still reassigned and refreshed.
                if (this.fireplacepresent != dataManager.FireplacePresent.Value)
                {
                    // These copies share item objects with allDi1Items and allDi2Items, so the
                    // flags also reach the full lists.
                    var items = new ObservableCollection<Di1ItemViewModel>(this.DI1.CollectionItems);
                    var items2 = new ObservableCollection<Di2ItemViewModel>(this.DI2.CollectionItems);

                    this.fireplacepresent = (int)dataManager.FireplacePresent.Value;
                    // Ten or more items guarantee that 8 and 9 are Kitchen1 and Kitchen2: the full
                    // list has twelve, the list without user-defined modes ten, and the
                    // IsVersion269 list only eight, in which case no flag changes.
                    if (items.Count > 9 && items2.Count > 9)
                    {
                        if (this.fireplacepresent == 1)
                        {
                            items[8].FirePlaceIsPresent = true;
                            items[9].FirePlaceIsPresent = true;
                            items2[8].FirePlaceIsPresent = true;
                            items2[9].FirePlaceIsPresent = true;
                        }

                        if (this.fireplacepresent == 0)
                        {
                            items[8].FirePlaceIsPresent = false;
                            items[9].FirePlaceIsPresent = false;
                            items2[8].FirePlaceIsPresent = false;
                            items2[9].FirePlaceIsPresent = false;
                        }
                    }

                    this.DI1.CollectionItems = items;
                    this.DI2.CollectionItems = items2;
                    this.DI1.UpdateView();
                    this.DI2.UpdateView();
                    this.RaisePropertyChanged(nameof(this.DI1));
                    this.RaisePropertyChanged(nameof(this.DI2));
                }
            };

			// A repeated notification with the same version does nothing.
			dataManager.FirmwareVer.Changed += () =>
			{
				if (this.FirmwareVersion != dataManager.FirmwareVer.Value)
				{
					this.FirmwareVersion = dataManager.FirmwareVer.Value;
					this.IsVersion269 = this.FirmwareVersion <= Version269;
					this.IsVersion277 = this.FirmwareVersion >= Version277;
					this.IsVersion296 = this.FirmwareVersion > Version296;
					this.IsVersion300 = this.FirmwareVersion >= Version300;
					var items = new ObservableCollection<Di1ItemViewModel>(this.allDi1Items);
					var items2 = new ObservableCollection<Di2ItemViewModel>(this.allDi2Items);
					if (this.IsVersion269)
					{
						// Each RemoveAt(8) shifts later items down, so four calls drop Kitchen1,
						// Kitchen2, Userdefined1 and Userdefined2, leaving eight entries.
						items.RemoveAt(8);
						items.RemoveAt(8);
						items.RemoveAt(8);
						items.RemoveAt(8);

						items2.RemoveAt(8);
						items2.RemoveAt(8);
						items2.RemoveAt(8);
						items2.RemoveAt(8);
					}

					// With IsVersion300 all twelve items stay; otherwise two RemoveAt(10) calls
					// drop the user-defined modes, leaving ten items with the Kitchen entries
					// still at 8 and 9.
					if (!this.IsVersion269 && !this.isVersion300)
					{
						items.RemoveAt(10);
						items.RemoveAt(10);

						items2.RemoveAt(10);
						items2.RemoveAt(10);
					}

					this.DI1.CollectionItems = items;
					this.DI2.CollectionItems = items2;
					this.DI1.UpdateView();
					this.DI2.UpdateView();
					this.RaisePropertyChanged("DI1");
					this.RaisePropertyChanged("DI2");
					this.IsOldVersion = this.FirmwareVersion <= Version277;
					// These checks run in order on fields that earlier blocks may have cleared,
					// giving precedence to 300, then 296, then 277. For example, if IsVersion300
					// and IsVersion277 are both true, the first block clears IsVersion277 and the
					// last block is skipped.
					if (this.isVersion300)
					{
						this.IsVersion296 = false;
						this.IsVersion300 = true;
						this.IsVersion277 = false;
					}
					
					if (this.isVersion296)
					{
						this.IsVersion296 = true;
						this.IsVersion300 = false;
						this.IsVersion277 = false;
					}
					
					if (this.isVersion277)
					{
						this.IsVersion296 = false;
						this.IsVersion300 = false;
						this.IsVersion277 = true;
					}
				}
			};
		}

		/// <summary>
		/// Gets RtdbParamaters.
		/// </summary>
		/// <returns>Список параметров.</returns>
		public IEnumerable<ParameterNames> GetDependending()
		{
			// Names the same two parameters that GetRtdbData writes.
			return new[]
				{
					ParameterNames.PrmDI1OverrideUsingMode,
					ParameterNames.PrmDI2OverrideUsingMode
				};
		}

		/// <summary>
		/// Gets IRtdbParameters.
		/// </summary>
		/// <returns>Данные о параметрах.</returns>
		public IEnumerable<ParameterRawData> GetRtdbData()
		{
			// Each selection is written as the underlying number of its enum value, converted by
			// RtdbDataConverter.
			return new[]
				{
					new ParameterRawData(ParameterNames.PrmDI1OverrideUsingMode, RtdbDataConverter.ToRaw((uint)this.DI1.Selected.Value)),
					new ParameterRawData(ParameterNames.PrmDI2OverrideUsingMode, RtdbDataConverter.ToRaw((uint)this.DI2.Selected.Value))
				};
		}

		/// <summary>
		/// Сброс значений.
		/// </summary>
		public override void OnReset()
		{
			// TypeReset 0 calls base.OnReset and selects FanStepZero on both inputs, 1 restores
			// the stored customer modes without base.OnReset, and any other value changes nothing.
			if (this.systemSettings.CustomerSettings.TypeReset == 0)
			{
				base.OnReset();
				this.DI1.SetSelected(DigitalInput1Kind.FanStepZero);
				this.DI2.SetSelected(DigitalInput2Kind.FanStepZero);
			}

			if (this.systemSettings.CustomerSettings.TypeReset == 1)
			{
				// A stored mode missing from the current, possibly trimmed list leaves the
				// previous selection in place.
				this.DI1.SetSelected((DigitalInput1Kind)this.systemSettings.CustomerSettings.prmDI1OverrideUsingMode);
				this.DI2.SetSelected((DigitalInput2Kind)this.systemSettings.CustomerSettings.prmDI2OverrideUsingMode);
			}
		}

		/// <summary>
		/// Окно.
		/// </summary>
		/// <param name="sender">Ссылка на объект.</param>
		public void ShowMessage(object sender)
		{
		}
	}
}
