/*
 * Backs the house-level ventilation settings page: five fixed fan steps, the demand-control fan
 * limits, two user-defined supply/extract ratio steps, and the housing, isolation and fireplace
 * selectors. SetDepending subscribes to change events on a DataManager, so device values flow into
 * FanStepViewModel and FanStepUserViewModel instances only as each event fires. GetRtdbData reads
 * those values back into ParameterRawData records, and which records it builds depends on the
 * firmware-version flags. Housing and isolation are kept in step with fan steps 0 and 1 in both
 * directions. The Fans, FansMode and FansUser collections stay empty until BoardSystemHandle runs;
 * the firmware handler calls it after every version change.
 */
using Valbetra.Dornezo.Configurator.Models;
using Valbetra.Dornezo.Configurator.Policy;
using Valbetra.Dornezo.Core;
using Valbetra.Dornezo.Rtdb;
using Valbetra.Dornezo.Rtdb.Models;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
	/// <summary>
	/// Constructed with CitizenId.SettingHouse and reset allowed. GetDependending serves the
	/// dependency side, listing the parameters this page reads, and GetRtdbData serves the update
	/// side, producing raw parameter values from the current view-model state.
	/// </summary>
	public class HouseSettingsViewModel : SettingPartViewModel, IRtdbDependent, IRtdbUpdates
	{
		/// <summary>
		/// Resolved from the Unity container in the constructor. Its CustomerSettings supply the
		/// per-isolation presets (HousesSettings), and OnReset reads TypeReset from them; OnReset
		/// also reads CurrentUnit from this object.
		/// </summary>
		private readonly ISystemSettings systemSettings;
		/// <summary>
		/// Five fixed fan steps, listed from step 4 down to step 0 in Fans. Step 0 follows the
		/// housing kind and step 1 follows the isolation preset; steps 2 to 4 are only fed from the
		/// device.
		/// </summary>
		private readonly FanStepViewModel FANStep0Setting;
		private readonly FanStepViewModel FANStep1Setting;
		private readonly FanStepViewModel FANStep2Setting;
		private readonly FanStepViewModel FANStep3Setting;
		private readonly FanStepViewModel FANStep4Setting;
		/// <summary>
		/// Demand-control limits: one minimum plus one maximum per sensor type. Each maximum's
		/// IsEditable follows RHEnabled, VOCEnabled, CO2Enabled or DemandTempControllerEnable.
		/// </summary>
		private readonly FanStepViewModel FANDemandSetting;
		private readonly FanStepViewModel FANHumiditySetting;
		private readonly FanStepViewModel FANVOCSetting;
		private readonly FanStepViewModel FANCO2Setting;
        private readonly FanStepViewModel FANTemperatureSetting;
        /// <summary>
        /// Selector managers. Housing and isolation raise Changed into HousingChanged and
        /// IsolationChanged; fireplace is only set from outside and read back in GetRtdbData.
        /// </summary>
        private readonly HousingViewModelManager housing;
		private readonly FireplaceViewModelManager fireplace;
		private readonly IsolationViewModelManager isolation;
		/// <summary>
		/// Both user steps share the same min/max parameter names; only their setpoint and ratio
		/// parameters differ.
		/// </summary>
		private readonly FanStepUserViewModel FANUserSetting1;
		private readonly FanStepUserViewModel FANUserSetting2;
		private Roles roles;
		/// <summary>
		/// Backing stores for Fans, FansMode and FansUser, cleared and refilled by
		/// BoardSystemHandle.
		/// </summary>
		private readonly ObservableCollection<FanStepViewModel> fans;
		private readonly ObservableCollection<FanStepViewModel> fansmode;
		private readonly ObservableCollection<FanStepUserViewModel> fansuser;

		/// <summary>
		/// Records step 0's IsEnabled just before HousingChanged overwrites it, so OnReset can put
		/// it back when TypeReset is 1.
		/// </summary>
		private bool oldSatetFan0;
		/// <summary>
		/// Last FireplacePresent value seen; the handler reselects the fireplace item only when the
		/// device value differs from this.
		/// </summary>
		private uint fireplacePresent;

		/// <summary>
		/// Cleared only by Updatelist. SetDepending reads it once, at subscription time, to decide
		/// whether to attach the FanSpeedMinInDemand property handler, so a later Updatelist call
		/// does not detach that handler.
		/// </summary>
		private bool isNewVer = true;
		/// <summary>
		/// Starts true, so the demand fan steps are created in old-version mode until the first
		/// firmware value arrives.
		/// </summary>
		private bool isOldVersion = true;
		private bool isOldVersionVisible;
		/// <summary>
		/// Firmware flags, set in the FirmwareVer handler. After that handler finishes, at most one
		/// of the three is true.
		/// </summary>
		private bool isVersion277;
        private bool isVersion296;
        private bool isVersion300;

		/// <summary>
		/// Auto-setback choices. The constructor fills all six items; the DemandControllerEnable
		/// getter later trims the list to five or restores six.
		/// </summary>
		private ObservableCollection<string> listAutoSetbackTo = new ObservableCollection<string>();
		/// <summary>
		/// Zero-based index into ListAutoSetbackTo. The getter exposes this stored value only on
		/// Version300 firmware.
		/// </summary>
		private uint autoSetbackToIndex = 2;
		/// <summary>
		/// Reference values used as divisors when turning RPM limits into percentages. Each one
		/// falls back to the uncalibrated reference when the calibrated value reads 0.
		/// </summary>
		private uint RefValCalibrEx;
		private uint RefValCalibrSupl;
		/// <summary>
		/// -1 until computed, and also the result whenever a reference or RPM input is 0.
		/// </summary>
		private int OverallMinSpeedRatio = -1;
		private int OverallMAxSpeedRatio = -1;
		private uint RpmSetMin;
		private uint RpmSetMax;
        /// <summary>
        /// Mirrors the device value only when the handler near the end of SetDepending was
        /// attached.
        /// </summary>
        public uint FanSpeedMinInDemand { get; set; }
        /// <summary>
        /// Left at Visibility's default, Visible, until Updatelist collapses it.
        /// </summary>
        public Visibility isNewVersion { get; set; }

        /// <summary>
        /// Wiring order matters: the managers exist before their Changed events are hooked, and
        /// every fan step exists before the sync handlers are attached to steps 0 and 1.
        /// </summary>
        public HouseSettingsViewModel()
			: base(CitizenId.SettingHouse, ResetSettingsAvailable.Allowed)
		{
			// InstanceManager.Container must already have ISystemSettings registered when this
			// page is constructed.
			systemSettings = InstanceManager.Container.Resolve<ISystemSettings>();
			housing = new HousingViewModelManager();
			isolation = new IsolationViewModelManager();
			fireplace = new FireplaceViewModelManager();
			isolation.Changed += IsolationChanged;
			housing.Changed += HousingChanged;
			fans = new ObservableCollection<FanStepViewModel>();
            fansmode = new ObservableCollection<FanStepViewModel>();
			fansuser = new ObservableCollection<FanStepUserViewModel>();
			// Of the five steps, only step 0 starts editable; steps 1 to 4 are display-only.
			FANStep0Setting = new FanStepViewModel(ParameterNames.FanStep0,
				Properties.Resources.Settings_System_FanStep0Caption) { IsEditable = true };
			FANStep1Setting = new FanStepViewModel(ParameterNames.FanStep1,
				Properties.Resources.Settings_System_FanStep1Caption) { IsEditable = false };
			FANStep2Setting = new FanStepViewModel(ParameterNames.FanStep2,
				Properties.Resources.Settings_System_FanStep2Caption) { IsEditable = false };
			FANStep3Setting = new FanStepViewModel(ParameterNames.FanStep3,
				Properties.Resources.Settings_System_FanStep3Caption) { IsEditable = false };
			FANStep4Setting = new FanStepViewModel(ParameterNames.FanStep4,
				Properties.Resources.Settings_System_FanStep4Caption) { IsEditable = false };
			// IsOldVersion reads the field initializer's true here, so every demand step starts in
			// old-version mode.
			FANCO2Setting = new FanStepViewModel(ParameterNames.FanSpeedMaxInDemandCO2,
				Properties.Resources.Settings_System_FanCO2Caption) { IsEditable = true, IsOldVersion = IsOldVersion };
			FANDemandSetting = new FanStepViewModel(ParameterNames.FanSpeedMinInDemand,
				Properties.Resources.Settings_System_FanDemandCaption) { IsEditable = true, IsOldVersion = IsOldVersion };
			FANHumiditySetting = new FanStepViewModel(ParameterNames.FanSpeedMaxInDemandRH,
				Properties.Resources.Settings_System_FanHumidityCaption) { IsEditable = true, IsOldVersion = IsOldVersion };
            FANTemperatureSetting = new FanStepViewModel(ParameterNames.FanSpeedMaxInDemandTemp,
                        Properties.Resources.Settings_System_FanTemperatureCaption) { IsEditable = true, IsOldVersion = IsOldVersion };
            FANVOCSetting = new FanStepViewModel(ParameterNames.FanSpeedMaxInDemandVOC,
				Properties.Resources.Settings_System_FanVOCCaption) { IsEditable = true, IsOldVersion = IsOldVersion };
			// Both instances take the same shared min/max ratio parameters, so device min/max
			// updates are sent to both of them in SetDepending.
			FANUserSetting1 = new FanStepUserViewModel(
								ParameterNames.SupplyFanSpeedRatioExtract1,
								ParameterNames.ExtractFanSpeedRatioExtract1,
								ParameterNames.SupplyFanSpeedRatioMin,
								ParameterNames.ExtractFanSpeedRatioMin,
								ParameterNames.SupplyFanSpeedRatioMax,
								ParameterNames.ExtractFanSpeedRatioMax,
								Properties.Resources.Settings_System_FanUserStep1);
			FANUserSetting2 = new FanStepUserViewModel(
								ParameterNames.SupplyFanSpeedRatioExtract2,
								ParameterNames.ExtractFanSpeedRatioExtract2,
								ParameterNames.SupplyFanSpeedRatioMin,
								ParameterNames.ExtractFanSpeedRatioMin,
								ParameterNames.SupplyFanSpeedRatioMax,
								ParameterNames.ExtractFanSpeedRatioMax,
								Properties.Resources.Settings_System_FanUserStep2);
			// Only manual edits on steps 0 and 1 feed back into the selectors; steps 2 to 4 have
			// no sync.
			FANStep0Setting.Changed += ForHousingSynq;
			FANStep1Setting.Changed += ForIsolationSynk;
			IsSocial = false;
			// The list starts with six entries, including Item6, whether or not any demand sensor
			// is present.
			ListAutoSetbackTo.Add(Properties.Resources.Settings_Fans_AutoSetbackTo_Item1);
            ListAutoSetbackTo.Add(Properties.Resources.Settings_Fans_AutoSetbackTo_Item2);
			ListAutoSetbackTo.Add(Properties.Resources.Settings_Fans_AutoSetbackTo_Item3);
			ListAutoSetbackTo.Add(Properties.Resources.Settings_Fans_AutoSetbackTo_Item4);
			ListAutoSetbackTo.Add(Properties.Resources.Settings_Fans_AutoSetbackTo_Item5);
			ListAutoSetbackTo.Add(Properties.Resources.Settings_Fans_AutoSetbackTo_Item6);
		}

		/// <summary>
		/// Hides whatever binds to isNewVersion. It blocks the FanSpeedMinInDemand property
		/// mirroring only if it is called before SetDepending.
		/// </summary>
		public void Updatelist()
		{
			isNewVer = false;
			isNewVersion = Visibility.Collapsed;
			RaisePropertyChanged("isNewVersion");
		}

		/// <summary>
		/// Raised by OnHousingChanged, at the end of HousingChanged, with the newly selected kind.
		/// </summary>
		public event Action<HousingKind> HousingKindChanged;

		public void OnHousingChanged(HousingKind newValue)
		{
			// Copies the delegate first, so a handler unsubscribing between the null check and the
			// call cannot leave a null invoke.
			Action<HousingKind> action = HousingKindChanged;
			if (action != null) action(newValue);
		}

		/// <summary>
		/// Runs the base reset first. With TypeReset 1, it restores step 0's saved enabled state
		/// and picks the housing kind from CurrentUnit. Any other TypeReset always picks NonSocial.
		/// Both branches reset isolation to Poor and the fireplace to NotPresent.
		/// </summary>
		public override void OnReset()
		{
			base.OnReset();
			if (systemSettings.CustomerSettings.TypeReset == 1)
			{
				FANStep0Setting.IsEnabled = oldSatetFan0;
				if (systemSettings.CurrentUnit == 4) // Social
				{
					Housing.SetSelected(HousingKind.Social);
				}
				else
				{
					Housing.SetSelected(HousingKind.NonSocial);
				}
				Isolation.SetSelected(IsolationOfHouseKind.Poor);
				Fireplace.SetSelected(FireplaceInHouse.NotPresent);
			}
			else
			{
				Housing.SetSelected(HousingKind.NonSocial);
				Isolation.SetSelected(IsolationOfHouseKind.Poor);
				Fireplace.SetSelected(FireplaceInHouse.NotPresent);
			}
		}

		/// <summary>
		/// Runs when step 1 raises Changed, and does nothing for a hidden step. It scans the
		/// isolation presets for one whose SpeedRatio equals step 1's; when several match, the last
		/// match wins. -1 is the "no preset" sentinel. Example: step 1 at ratio 40 with Poor's
		/// preset at 40 selects Poor and enables the selector. A ratio matching no preset leaves
		/// newValue at -1 and disables the selector.
		/// </summary>
		private void ForIsolationSynk(FanStepViewModel obj)
		{
			if (!obj.IsVisible) return;

			var newValue = (IsolationOfHouseKind)(-1);
			foreach (var item in systemSettings.CustomerSettings.HousesSettings)
			{
				if (obj.SpeedRatio == item.Value.SpeedRatio)
				{
					newValue = item.Key;
				}
			}
			// With nothing selected, only a real match is applied. With an existing selection, any
			// differing value is applied, including the -1 sentinel.
			var isolationItemViewModel = Isolation.Selected;
			if (isolationItemViewModel == null)
			{
				if (newValue != (IsolationOfHouseKind)(-1))
				{
					Isolation.SetSelectedWithoutNotify(newValue);
				}
			}
			else
			{
				if (isolationItemViewModel.Value != newValue)
				{
					Isolation.SetSelectedWithoutNotify(newValue);
				}
			}
			// The isolation selector stays usable only while step 1's ratio matches one of the
			// presets.
			Isolation.IsEnabled = (newValue != (IsolationOfHouseKind)(-1));
		}

        /// <summary>
        /// Для синхронизации изменений "вручную" в Fans с Housings 
        /// </summary>
        /// <param name="obj"></param>
        private void ForHousingSynq(FanStepViewModel obj)
		{
			// Hidden steps are skipped, as in ForIsolationSynk.
			if (!obj.IsVisible) return;

			// This is the inverse of HousingChanged, which enables step 0 only for non-social
			// housing. An enabled step 0 therefore means NonSocial, and a disabled one means
			// Social.
			var newval = obj.IsEnabled ? HousingKind.NonSocial : HousingKind.Social;
			// The housing kind is reselected only when none is selected or the kind differs, which
			// avoids redundant selection calls.
			var hvmSelected = Housing.Selected;
			if (hvmSelected == null)
			{
				Housing.SetSelectedWithoutNotify(newval);
			}
			else
			{
				if (hvmSelected.Value != newval)
				{
					Housing.SetSelectedWithoutNotify(newval);
				}
			}
		}

		private void HousingChanged(HousingItemViewModel obj)
		{
			// Goes through int to uint so that any non-zero HousingKind counts as non-social; only
			// the zero member makes IsSocial true.
			var isNonSocial = (uint)(int)obj.Value != 0;
			IsSocial = !isNonSocial;
			// IsSocial is an auto-property, so the change notification has to be raised here by
			// hand.
			RaisePropertyChanged("IsSocial");
            // Saves the old state before the next line overwrites it; OnReset reads this saved
            // value back.
            oldSatetFan0 = FANStep0Setting.IsEnabled;
            FANStep0Setting.IsEnabled = isNonSocial;
            OnHousingChanged(obj.Value);
        }

		private void IsolationChanged(IsolationItemViewModel obj)
		{
			// Looks up the preset for the chosen isolation kind and copies its auto-setback, speed
			// ratio and duty cycle into step 1, enabling that step.
			IsolationHouseParameters isolfanparam = systemSettings.CustomerSettings.HousesSettings[obj.Value];
			{
				byte ratio = isolfanparam.SpeedRatio;
				FANStep1Setting.IsEnabled = true;
                FANStep1Setting.AutoSetback = isolfanparam.AutoSetback;
                FANStep1Setting.SpeedRatio = ratio;
				FANStep1Setting.DutyCycle = isolfanparam.DutyCycle;
			}
		}

		/// <summary>
		/// Empty until BoardSystemHandle runs; after that, ordered from step 4 down to step 0.
		/// </summary>
		public IEnumerable<FanStepViewModel> Fans
		{
			get { return fans; }
		}

        public IEnumerable<FanStepViewModel> FansMode
        {
            get { return fansmode; }
        }

        public IEnumerable<FanStepUserViewModel> FansUser
		{
			get { return fansuser; }
		}

		public HousingViewModelManager Housing
		{
			get { return housing; }
		}

		/// <summary>
		/// Written only by HousingChanged and the constructor.
		/// </summary>
		public bool IsSocial { get; private set; }

		public IsolationViewModelManager Isolation
		{
			get { return isolation; }
		}

		public FireplaceViewModelManager Fireplace
		{
			get { return fireplace; }
		}


		/// <summary>
		/// Depends on two flags, so both the IsOldVersion setter and the IsVersion277 setter raise
		/// its change notification.
		/// </summary>
		public bool IsOldVersionVisible
		{
			get { return isOldVersion || isVersion277; }
		}

		/// <summary>
		/// Acts only on a real change. It pushes the flag into the five demand steps, then raises
		/// the notifications for the dependent AutoSetbackToIndex and IsOldVersionVisible bindings.
		/// </summary>
		public bool IsOldVersion
		{
			get { return isOldVersion; }
			set
			{
				if (isOldVersion != value)
				{
					unchecked
					{
						isOldVersion = value;
						RaisePropertyChanged("IsOldVersion");
						FANCO2Setting.IsOldVersion = isOldVersion;
						FANDemandSetting.IsOldVersion = isOldVersion;
						FANHumiditySetting.IsOldVersion = isOldVersion;
                        FANTemperatureSetting.IsOldVersion = isOldVersion;
                        FANVOCSetting.IsOldVersion = isOldVersion;
                        RaisePropertyChanged("AutoSetbackToIndex"); //13.08.17 Обновление поля ComboBox
                        RaisePropertyChanged("IsOldVersionVisible");
                    }
				}
			}
		}

		/// <summary>
		/// Same pattern as IsOldVersion, but it sets Is277Version on the five demand steps.
		/// </summary>
		public bool IsVersion277
		{
			get { return isVersion277; }
			set
			{
				if (isVersion277 != value)
				{
					unchecked
					{
						isVersion277 = value;
						RaisePropertyChanged("IsVersion277");
						FANCO2Setting.Is277Version = isVersion277;
						FANDemandSetting.Is277Version = isVersion277;
						FANHumiditySetting.Is277Version = isVersion277;
                        FANTemperatureSetting.Is277Version = isVersion277;
                        FANVOCSetting.Is277Version = isVersion277;
                        RaisePropertyChanged("AutoSetbackToIndex"); //13.08.17 Обновление поля ComboBox
                        RaisePropertyChanged("IsOldVersionVisible");
                    }
				}
			}
		}

        /// <summary>
        /// Raises only its own name. GetDependending, GetRtdbData and BoardSystemHandle also read
        /// this flag when they are called.
        /// </summary>
        public bool IsVersion296
        {
            get { return isVersion296; }
            set
            {
                if (isVersion296 != value)
                {
                    unchecked
                    {
                        isVersion296 = value;
                        RaisePropertyChanged("IsVersion296");
                    }
                }
            }
        }

        /// <summary>
        /// Raises only its own name; the AutoSetbackToIndex getter also reads this flag.
        /// </summary>
        public bool IsVersion300
        {
            get { return isVersion300; }
            set
            {
                if (isVersion300 != value)
                {
                    unchecked
                    {
                        isVersion300 = value;
                        RaisePropertyChanged("IsVersion300");
                    }
                }
            }
        }

		/// <summary>
		/// DemandControllerEnable adds and removes items on whatever list this field holds at the
		/// time.
		/// </summary>
		public ObservableCollection<string> ListAutoSetbackTo
		{
			get { return listAutoSetbackTo; }
			set { listAutoSetbackTo = value; RaisePropertyChanged("ListAutoSetbackTo"); }
		}

		/// <summary>
		/// On firmware other than Version300, the getter always returns 2, the third item, whatever
		/// is stored. GetRtdbData sends the returned value plus 1, so that firmware always receives
		/// raw 3.
		/// </summary>
		public uint AutoSetbackToIndex
		{
			get { return IsVersion300 ? autoSetbackToIndex : 2; }
			set { autoSetbackToIndex = value; RaisePropertyChanged("AutoSetbackToIndex"); }
		}

		/// <summary>
		/// Converts the RPM minimum into a percentage of each reference, truncating toward zero,
		/// and keeps the larger result. Example: RpmSetMin 600, exhaust reference 3000 gives 20,
		/// supply reference 2400 gives 25, so the overall value is 25. A side with a zero reference
		/// or zero RpmSetMin stays at -1, so the other side wins.
		/// </summary>
		private void CalcOverallMinimumSpeedRatio()
		{
			var RpmSetMinRatioExhaunst = -1;
			var RpmSetMinRatioSuppl = -1;

			if (RefValCalibrEx != 0 && RpmSetMin != 0)
				RpmSetMinRatioExhaunst = (int)(RpmSetMin / (float)RefValCalibrEx * 100f);

			if (RefValCalibrSupl != 0 && RpmSetMin != 0)
				RpmSetMinRatioSuppl = (int)(RpmSetMin / (float)RefValCalibrSupl * 100f);

			if ((RpmSetMinRatioExhaunst > RpmSetMinRatioSuppl))
				OverallMinSpeedRatio = RpmSetMinRatioExhaunst;
			else
				OverallMinSpeedRatio = RpmSetMinRatioSuppl;
		}

		/// <summary>
		/// Same conversion for the RPM maximum, but it keeps the smaller result. Example: RpmSetMax
		/// 2400, exhaust reference 3000 gives 80, supply reference 2400 gives 100, so the overall
		/// value is 80. A side left at -1 is the smaller one and becomes the result.
		/// </summary>
		private void CalcOverallMaximumSpeedRatio()
		{
			var RpmSetMaxRatioExhaunst = -1;
			var RpmSetMaxRatioSuppl = -1;

			if (RefValCalibrEx != 0 && RpmSetMax != 0)
				RpmSetMaxRatioExhaunst = (int)(RpmSetMax / (float)RefValCalibrEx * 100f);

			if (RefValCalibrSupl != 0 && RpmSetMax != 0)
				RpmSetMaxRatioSuppl = (int)(RpmSetMax / (float)RefValCalibrSupl * 100f);

			if ((RpmSetMaxRatioExhaunst < RpmSetMaxRatioSuppl))
				OverallMAxSpeedRatio = RpmSetMaxRatioExhaunst;
			else
				OverallMAxSpeedRatio = RpmSetMaxRatioSuppl;
		}

		/// <summary>
		/// Only attaches handlers; nothing is read here. Each view-model value updates when the
		/// matching DataManager item raises Changed, so the values depend on the order in which the
		/// device reports them.
		/// </summary>
		public void SetDepending(DataManager dataManager)
		{
			// Reacts only to an actual version change.
			dataManager.FirmwareVer.Changed += () =>
			{
				if (FirmwareVersion != dataManager.FirmwareVer.Value)
				{
					FirmwareVersion = dataManager.FirmwareVer.Value;
					IsVersion277 = FirmwareVersion >= Version277;
                    // These two assign the fields directly, skipping the setters, so their
                    // notifications come later in this handler.
                    isVersion296 = FirmwareVersion >= Version296;
                    isVersion300 = FirmwareVersion >= Version300;
                    // Uses <=, so firmware exactly at Version277 counts both as old and as 277.
                    IsOldVersion = FirmwareVersion <= Version277;

                    // Keeps only the highest matching flag. Example: firmware at or above
                    // Version300 first sets all three fields true; this line then clears 296 and
                    // 277, so the next two lines see false and skip. Firmware between Version296
                    // and Version300 passes through to the second line, and firmware between
                    // Version277 and Version296 passes through to the third.
                    if (isVersion300) { IsVersion296 = false; IsVersion300 = true; IsVersion277 = false; }
                    if (isVersion296) { IsVersion296 = true; IsVersion300 = false; IsVersion277 = false; }
                    if (isVersion277) { IsVersion296 = false; IsVersion300 = false; IsVersion277 = true; }
                    RaisePropertyChanged("IsVersion296");
                    RaisePropertyChanged("IsVersion300");
                    // Rebuilds the collections, so FansMode includes the temperature step only for
                    // the resolved 296 or 300 flag.
                    BoardSystemHandle(null);
				}
			};

			dataManager.FireplacePresent.Changed += () =>
			{
				if (fireplacePresent != dataManager.FireplacePresent.Value)
				{
					fireplacePresent = dataManager.FireplacePresent.Value;
					// The raw device value is converted to FireplaceInHouse by casting through
					// int.
					Fireplace.SetSelected((FireplaceInHouse)(int)dataManager.FireplacePresent.Value);
				}
			};

			#region Вычисляем OverallMinimumSpeedRatio контекст:
			// Falls back to the uncalibrated exhaust reference when the calibrated value is 0. It
			// then hands the reference to all ten fan steps and recomputes both overall ratios,
			// because both use it. Finally it caps step 4 with the overall maximum and floors step
			// 1 with the overall minimum.
			dataManager.RefValCalibrEx.Changed += () =>
			{
				if (dataManager.RefValCalibrEx.Value == 0)
					RefValCalibrEx = dataManager.RefValEx.Value;
				else
					RefValCalibrEx = dataManager.RefValCalibrEx.Value;

				FANStep0Setting.RefValCalibrEx = RefValCalibrEx;
				FANStep1Setting.RefValCalibrEx = RefValCalibrEx;
				FANStep2Setting.RefValCalibrEx = RefValCalibrEx;
				FANStep3Setting.RefValCalibrEx = RefValCalibrEx;
				FANStep4Setting.RefValCalibrEx = RefValCalibrEx;
				FANDemandSetting.RefValCalibrEx = RefValCalibrEx;
				FANHumiditySetting.RefValCalibrEx = RefValCalibrEx;
				FANVOCSetting.RefValCalibrEx = RefValCalibrEx;
				FANCO2Setting.RefValCalibrEx = RefValCalibrEx;
                FANTemperatureSetting.RefValCalibrEx = RefValCalibrEx;

                CalcOverallMinimumSpeedRatio();
				CalcOverallMaximumSpeedRatio();

				FANStep4Setting.UpdateMax4(OverallMAxSpeedRatio);
				FANStep1Setting.UpdateMin1(OverallMinSpeedRatio);
			};

			// Mirror of the exhaust handler for the supply reference. On old-version firmware it
			// also re-sends the current demand values, once the new reference is in place on each
			// step.
			dataManager.RefValCalibrSupl.Changed += () =>
			{
				if (dataManager.RefValCalibrSupl.Value == 0)
					RefValCalibrSupl = dataManager.RefValSupl.Value;
				else
					RefValCalibrSupl = dataManager.RefValCalibrSupl.Value;

				FANStep0Setting.RefValCalibrSupl = RefValCalibrSupl;
				FANStep1Setting.RefValCalibrSupl = RefValCalibrSupl;
				FANStep2Setting.RefValCalibrSupl = RefValCalibrSupl;
				FANStep3Setting.RefValCalibrSupl = RefValCalibrSupl;
				FANStep4Setting.RefValCalibrSupl = RefValCalibrSupl;
				FANDemandSetting.RefValCalibrSupl = RefValCalibrSupl;
				FANHumiditySetting.RefValCalibrSupl = RefValCalibrSupl;
				FANVOCSetting.RefValCalibrSupl = RefValCalibrSupl;
				FANCO2Setting.RefValCalibrSupl = RefValCalibrSupl;
                FANTemperatureSetting.RefValCalibrSupl = RefValCalibrSupl;

                CalcOverallMinimumSpeedRatio();
				CalcOverallMaximumSpeedRatio();

				FANStep4Setting.UpdateMax4(OverallMAxSpeedRatio);
				FANStep1Setting.UpdateMin1(OverallMinSpeedRatio);

				if (IsOldVersion)
				{
					FANDemandSetting.UpdateValue(dataManager.FanSpeedMinInDemand.Value);
					FANHumiditySetting.UpdateValue(dataManager.FanSpeedMaxInDemandRH.Value);
					FANVOCSetting.UpdateValue(dataManager.FanSpeedMaxInDemandVOC.Value);
					FANCO2Setting.UpdateValue(dataManager.FanSpeedMaxInDemandCO2.Value);
                    FANTemperatureSetting.UpdateValue(dataManager.FanSpeedMaxInDemandTemp.Value);
				}
			};

			// Only the minimum depends on RpmSetMin, so only step 1's lower bound is refreshed.
			dataManager.RpmSetMin.Changed += () =>
			{
				RpmSetMin = dataManager.RpmSetMin.Value;

				CalcOverallMinimumSpeedRatio();

				FANStep1Setting.UpdateMin1(OverallMinSpeedRatio);
			};

			// Only the maximum depends on RpmSetMax, so only step 4's upper bound is refreshed.
			dataManager.RpmSetMax.Changed += () =>
			{
				RpmSetMax = dataManager.RpmSetMax.Value;

				CalcOverallMaximumSpeedRatio();

				FANStep4Setting.UpdateMax4(OverallMAxSpeedRatio);

			};

            #endregion
            // Each demand maximum is forwarded unchanged to its own fan step.
            dataManager.FanSpeedMaxInDemandRH.Changed += () =>
            {
                FANHumiditySetting.UpdateValue(dataManager.FanSpeedMaxInDemandRH.Value);
            };

            dataManager.FanSpeedMaxInDemandVOC.Changed += () =>
            {
                FANVOCSetting.UpdateValue(dataManager.FanSpeedMaxInDemandVOC.Value);
            };

            dataManager.FanSpeedMaxInDemandCO2.Changed += () =>
            {
                FANCO2Setting.UpdateValue(dataManager.FanSpeedMaxInDemandCO2.Value);
            };

            dataManager.FanSpeedMaxInDemandTemp.Changed += () =>
            {
                FANTemperatureSetting.UpdateValue(dataManager.FanSpeedMaxInDemandTemp.Value);
            };
            #region Demand
            // FanSpeedMinInDemand
            dataManager.FanSpeedMinInDemand.Changed += () =>
            {
                // On Version277 firmware, a change in the demand minimum also re-sends all four
                // maxima from the DataManager's current values.
                FANDemandSetting.UpdateValue(dataManager.FanSpeedMinInDemand.Value);
                if (IsVersion277)
                {
                    FANHumiditySetting.UpdateValue(dataManager.FanSpeedMaxInDemandRH.Value);
                    FANVOCSetting.UpdateValue(dataManager.FanSpeedMaxInDemandVOC.Value);
                    FANCO2Setting.UpdateValue(dataManager.FanSpeedMaxInDemandCO2.Value);
                    FANTemperatureSetting.UpdateValue(dataManager.FanSpeedMaxInDemandTemp.Value);
                }
            };
            #endregion

            // The index is set through the property, which raises its change notification. Reading
            // DemandControllerEnable here also runs that getter's list trimming or extension
            // before the index is chosen.
            dataManager.AutoSetbackTo.Changed += () =>
			{
                // Converts the 1-based raw value to a list index. Raw 5 becomes index 4 whether
                // or not demand control is active, because Item5 stays at index 4 in both lists.
                // Raw 6 becomes index 4 when demand control is off and the list has five entries.
                // Any other raw value becomes raw minus 1.
                if ((dataManager.AutoSetbackTo.Value == 6) && (!DemandControllerEnable))
                    AutoSetbackToIndex = dataManager.AutoSetbackTo.Value - 2;
                else
                    AutoSetbackToIndex = dataManager.AutoSetbackTo.Value - 1;
            };
			// Актив компоненты вытягиваются относительно того, как это сделано в системной компоненте
			var cmpnts = dataManager.Components;
			// Each sensor setter updates the matching step's editability and re-evaluates demand
			// control, which can resize ListAutoSetbackTo.
			cmpnts.Changed += () =>
			{
				VOCEnabled = cmpnts.CheckComponent(BoardComponents.VocSens);
				RHEnabled = cmpnts.CheckComponent(BoardComponents.RhSens);
			};

			var hacCmpn = dataManager.Hac1Components;
			// CO2 presence comes from the Hac1 component set rather than the board components used
			// for VOC and RH.
			hacCmpn.Changed += () => CO2Enabled = hacCmpn.CheckComponent(Components.CO2Sensor);

            // Goes through the property, so the temperature step's editability and FansMode
            // refresh with it.
            dataManager.DemandTempControllerEnable.Changed += () => DemandTempControllerEnable = dataManager.DemandTempControllerEnable.Value;

			#region User
			// Min and max limits apply to both user steps; each setpoint below goes to only one of
			// them.
			dataManager.SupplyFanRpmMaxInUserdefinedoverride.Changed += () =>
			{
				FANUserSetting1.UpdateSupplyMax(dataManager.SupplyFanRpmMaxInUserdefinedoverride.Value);
				FANUserSetting2.UpdateSupplyMax(dataManager.SupplyFanRpmMaxInUserdefinedoverride.Value);
			};

			dataManager.SupplyFanRpmMinInUserdefinedoverride.Changed += () =>
			{
				FANUserSetting1.UpdateSupplyMin(dataManager.SupplyFanRpmMinInUserdefinedoverride.Value);
				FANUserSetting2.UpdateSupplyMin(dataManager.SupplyFanRpmMinInUserdefinedoverride.Value);
			};

			dataManager.SupplyFanRpmSetPointUserdefinedoverride1.Changed += () =>
			{
				FANUserSetting1.UpdateSupply(dataManager.SupplyFanRpmSetPointUserdefinedoverride1.Value);
			};

			dataManager.SupplyFanRpmSetPointUserdefinedoverride2.Changed += () =>
			{
				FANUserSetting2.UpdateSupply(dataManager.SupplyFanRpmSetPointUserdefinedoverride2.Value);
			};

			dataManager.ExtractFanRpmMaxInUserdefinedoverride.Changed += () =>
			{
				FANUserSetting1.UpdateExtractMax(dataManager.ExtractFanRpmMaxInUserdefinedoverride.Value);
				FANUserSetting2.UpdateExtractMax(dataManager.ExtractFanRpmMaxInUserdefinedoverride.Value);
			};

			dataManager.ExtractFanRpmMinInUserdefinedoverride.Changed += () =>
			{
				FANUserSetting1.UpdateExtractMin(dataManager.ExtractFanRpmMinInUserdefinedoverride.Value);
				FANUserSetting2.UpdateExtractMin(dataManager.ExtractFanRpmMinInUserdefinedoverride.Value);
			};

			dataManager.ExtractFanRpmSetPointUserdefinedoverride1.Changed += () =>
			{
				FANUserSetting1.UpdateExtract(dataManager.ExtractFanRpmSetPointUserdefinedoverride1.Value);
			};

			dataManager.ExtractFanRpmSetPointUserdefinedoverride2.Changed += () =>
			{
				FANUserSetting2.UpdateExtract(dataManager.ExtractFanRpmSetPointUserdefinedoverride2.Value);
			};
			#endregion

			// FanStep
			var fanStep0SettingWelmetix = dataManager.FANStep0Setting;
			var fanStep1SettingWelmetix = dataManager.FANStep1Setting;
			var fanStep2SettingWelmetix = dataManager.FANStep2Setting;
			var fanStep3SettingWelmetix = dataManager.FANStep3Setting;
			var fanStep4SettingWelmetix = dataManager.FANStep4Setting;
			// Each device fan-step value is forwarded through UpdateValue to the matching view
			// model.
			fanStep0SettingWelmetix.Changed += () => FANStep0Setting.UpdateValue(fanStep0SettingWelmetix.Value);
			fanStep1SettingWelmetix.Changed += () => FANStep1Setting.UpdateValue(fanStep1SettingWelmetix.Value);
			fanStep2SettingWelmetix.Changed += () => FANStep2Setting.UpdateValue(fanStep2SettingWelmetix.Value);
			fanStep3SettingWelmetix.Changed += () => FANStep3Setting.UpdateValue(fanStep3SettingWelmetix.Value);
			fanStep4SettingWelmetix.Changed += () => FANStep4Setting.UpdateValue(fanStep4SettingWelmetix.Value);

			// FanSetting
			if (isNewVer)
			{
                // This is a second handler on FanSpeedMinInDemand, added alongside the
                // Demand-region one; when both are attached, both run on every change.
                dataManager.FanSpeedMinInDemand.Changed += () =>
                {
                    FanSpeedMinInDemand = dataManager.FanSpeedMinInDemand.Value;
                    RaisePropertyChanged("FanSpeedMinInDemand");
                };
            }
		}

		/// <summary>
		/// The getter has side effects. Demand control counts as on when any of the four sensor or
		/// controller flags is set. When it is on and the list has five items, Item6 is appended;
		/// when it is off and the list has six, Item6 is removed. Before removal, an index of 5 is
		/// moved to 4 so it stays inside the shorter list. That index check goes through the
		/// getter, which reads 2 except on Version300 firmware.
		/// </summary>
		public bool DemandControllerEnable
		{
			get
			{
				var isDemandControllerEnable = VOCEnabled || RHEnabled || CO2Enabled || DemandTempControllerEnable;
				if (isDemandControllerEnable)
				{
					if(listAutoSetbackTo.Count == 5)
					{
						listAutoSetbackTo.Add(Properties.Resources.Settings_Fans_AutoSetbackTo_Item6); //NEW_LIST
						RaisePropertyChanged("ListAutoSetbackTo");
						// Raises Fans and FansMode as well, so views bound to those collections
						// refresh along with the resized list.
						RaisePropertyChanged("Fans");//OLD_LIST
						RaisePropertyChanged("FansMode");//NEW_LIST
					}
				}
				if (!isDemandControllerEnable)
				{
					if (listAutoSetbackTo.Count == 6)
					{
						if (AutoSetbackToIndex == 5)
						{
							AutoSetbackToIndex = 4;
						}
						listAutoSetbackTo.Remove(Properties.Resources.Settings_Fans_AutoSetbackTo_Item6); // NEW_LIST
						RaisePropertyChanged("ListAutoSetbackTo");
						RaisePropertyChanged("Fans");//OLD_LIST
						RaisePropertyChanged("FansMode");//NEW_LIST
					}
                }
				return isDemandControllerEnable;
			}
		}

		/// <summary>
		/// The getter result is discarded; reading it only applies its list side effects before
		/// DemandControllerEnable is re-raised. VOCEnabled, CO2Enabled and
		/// DemandTempControllerEnable follow the same order.
		/// </summary>
		public bool RHEnabled
		{
			get { return rHEnabled; }
			set
			{
				rHEnabled = value; FANHumiditySetting.IsEditable = rHEnabled; RaisePropertyChanged("RHEnabled");
				var demandEnabled = DemandControllerEnable;
				RaisePropertyChanged("DemandControllerEnable");
			}
		}

		public bool VOCEnabled
		{
			get { return vOCEnabled; }
			set
			{
				vOCEnabled = value; FANVOCSetting.IsEditable = vOCEnabled; RaisePropertyChanged("VOCEnabled");
				var demandEnabled = DemandControllerEnable;
				RaisePropertyChanged("DemandControllerEnable");
			}
		}

		public bool CO2Enabled
		{
			get { return cO2Enabled; }
			set
			{
				cO2Enabled = value; FANCO2Setting.IsEditable = cO2Enabled; RaisePropertyChanged("CO2Enabled");
				var demandEnabled = DemandControllerEnable;
				RaisePropertyChanged("DemandControllerEnable");
			}
		}
		private bool rHEnabled;
		private bool vOCEnabled;
		private bool cO2Enabled;
        private bool demandTempControllerEnable;

        /// <summary>
        /// Unlike the other three, this setter also raises FansMode.
        /// </summary>
        public bool DemandTempControllerEnable
        {
            get { return demandTempControllerEnable; }
            set
            {
                demandTempControllerEnable = value;
                FANTemperatureSetting.IsEditable = demandTempControllerEnable;
                RaisePropertyChanged("DemandTempControllerEnable");
                var demandEnabled = DemandControllerEnable;
                RaisePropertyChanged("DemandControllerEnable");
				RaisePropertyChanged("FansMode");
			}
        }

		/// <summary>
		/// Starts with usage mode plus the five fan steps. Version296 adds the auto-setback and
		/// demand parameters, and Version300 adds those plus the user supply/extract ratios. Since
		/// the firmware handler leaves at most one flag true, only one of the two extended arrays
		/// can apply.
		/// </summary>
		public IEnumerable<ParameterNames> GetDependending()
		{
			var retVal = new[] { ParameterNames.UsageMode, ParameterNames.FanStep0, ParameterNames.FanStep1, ParameterNames.FanStep2, ParameterNames.FanStep3, ParameterNames.FanStep4 };
			if (IsVersion296)
				retVal = new[] { ParameterNames.UsageMode, ParameterNames.FanStep0, ParameterNames.FanStep1, ParameterNames.FanStep2, ParameterNames.FanStep3, ParameterNames.FanStep4, ParameterNames.FanSpeedMinInDemand, ParameterNames.AutoSetbackTo, ParameterNames.FanSpeedMinInDemand, ParameterNames.FanSpeedMaxInDemandRH, ParameterNames.FanSpeedMaxInDemandVOC, ParameterNames.FanSpeedMaxInDemandCO2, ParameterNames.FanSpeedMaxInDemandTemp };
			if (IsVersion300)
				retVal = new[] { ParameterNames.UsageMode, ParameterNames.FanStep0, ParameterNames.FanStep1, ParameterNames.FanStep2, ParameterNames.FanStep3, ParameterNames.FanStep4, ParameterNames.FanSpeedMinInDemand, ParameterNames.AutoSetbackTo, ParameterNames.FanSpeedMinInDemand, ParameterNames.FanSpeedMaxInDemandRH, ParameterNames.FanSpeedMaxInDemandVOC, ParameterNames.FanSpeedMaxInDemandCO2, ParameterNames.FanSpeedMaxInDemandTemp, ParameterNames.SupplyFanSpeedRatioMax, ParameterNames.ExtractFanSpeedRatioExtract1, ParameterNames.ExtractFanSpeedRatioExtract2, ParameterNames.ExtractFanSpeedRatioMax, ParameterNames.SupplyFanSpeedRatioMin, ParameterNames.SupplyFanSpeedRatioExtract1, ParameterNames.SupplyFanSpeedRatioExtract2, ParameterNames.ExtractFanSpeedRatioMin };
			return retVal;
		}

        /// <summary>
        /// Builds the base array of usage mode and five steps first, then replaces it according to
        /// the flags. Usage mode is taken from fireplace.Selected.Value, so a fireplace item must
        /// already be selected. Auto-setback is written as index plus 1; for example, index 2
        /// becomes raw 3.
        /// </summary>
        public IEnumerable<ParameterRawData> GetRtdbData()
        {
            var retVal = new[]
            {
                new ParameterRawData(ParameterNames.UsageMode, ((uint)fireplace.Selected.Value).ToRaw()),
                new ParameterRawData(ParameterNames.FanStep0, FANStep0Setting.GetParamData()),
                new ParameterRawData(ParameterNames.FanStep1, FANStep1Setting.GetParamData()),
                new ParameterRawData(ParameterNames.FanStep2, FANStep2Setting.GetParamData()),
                new ParameterRawData(ParameterNames.FanStep3, FANStep3Setting.GetParamData()),
                new ParameterRawData(ParameterNames.FanStep4, FANStep4Setting.GetParamData())
            };
            // Applies when firmware is above Version277 but below Version296: the base set plus
            // auto-setback and the demand minimum.
            if (!IsVersion300 && !IsOldVersion && !IsVersion296)
            {
                retVal = new[]
                {
                    new ParameterRawData(ParameterNames.UsageMode, ((uint)fireplace.Selected.Value).ToRaw()),
                    new ParameterRawData(ParameterNames.FanStep0, FANStep0Setting.GetParamData()),
                    new ParameterRawData(ParameterNames.FanStep1, FANStep1Setting.GetParamData()),
                    new ParameterRawData(ParameterNames.FanStep2, FANStep2Setting.GetParamData()),
                    new ParameterRawData(ParameterNames.FanStep3, FANStep3Setting.GetParamData()),
                    new ParameterRawData(ParameterNames.FanStep4, FANStep4Setting.GetParamData()),
                    new ParameterRawData(ParameterNames.AutoSetbackTo, (AutoSetbackToIndex + 1).ToRaw()),
                    new ParameterRawData(ParameterNames.FanSpeedMinInDemand, FANDemandSetting.GetParamData()),
                };
            }
            if (IsVersion296)
            {
                retVal = new[]
                {
                    new ParameterRawData(ParameterNames.UsageMode, ((uint)fireplace.Selected.Value).ToRaw()),
                    new ParameterRawData(ParameterNames.FanStep0, FANStep0Setting.GetParamData()),
                    new ParameterRawData(ParameterNames.FanStep1, FANStep1Setting.GetParamData()),
                    new ParameterRawData(ParameterNames.FanStep2, FANStep2Setting.GetParamData()),
                    new ParameterRawData(ParameterNames.FanStep3, FANStep3Setting.GetParamData()),
                    new ParameterRawData(ParameterNames.FanStep4, FANStep4Setting.GetParamData()),
                    new ParameterRawData(ParameterNames.AutoSetbackTo, (AutoSetbackToIndex + 1).ToRaw()),
                    new ParameterRawData(ParameterNames.FanSpeedMinInDemand, FANDemandSetting.GetParamData()),
                    new ParameterRawData(ParameterNames.FanSpeedMaxInDemandRH, FANHumiditySetting.GetParamData()),
                    new ParameterRawData(ParameterNames.FanSpeedMaxInDemandVOC, FANVOCSetting.GetParamData()),
                    new ParameterRawData(ParameterNames.FanSpeedMaxInDemandCO2, FANCO2Setting.GetParamData()),
                    new ParameterRawData(ParameterNames.FanSpeedMaxInDemandTemp, FANTemperatureSetting.GetParamData())
                };
            }
            // Version300 adds the user extract and supply ratios and sends 0 for the adaptive CO2,
            // adaptive VOC and preventive RH parameters.
            if (IsVersion300)
            {
                retVal = new[]
                {
                    new ParameterRawData(ParameterNames.UsageMode, ((uint)fireplace.Selected.Value).ToRaw()),
                    new ParameterRawData(ParameterNames.FanStep0, FANStep0Setting.GetParamData()),
                    new ParameterRawData(ParameterNames.FanStep1, FANStep1Setting.GetParamData()),
                    new ParameterRawData(ParameterNames.FanStep2, FANStep2Setting.GetParamData()),
                    new ParameterRawData(ParameterNames.FanStep3, FANStep3Setting.GetParamData()),
                    new ParameterRawData(ParameterNames.FanStep4, FANStep4Setting.GetParamData()),
                    new ParameterRawData(ParameterNames.AutoSetbackTo, (AutoSetbackToIndex + 1).ToRaw()),
                    new ParameterRawData(ParameterNames.FanSpeedMinInDemand, FANDemandSetting.GetParamData()),
                    new ParameterRawData(ParameterNames.FanSpeedMaxInDemandRH, FANHumiditySetting.GetParamData()),
                    new ParameterRawData(ParameterNames.FanSpeedMaxInDemandVOC, FANVOCSetting.GetParamData()),
                    new ParameterRawData(ParameterNames.FanSpeedMaxInDemandCO2, FANCO2Setting.GetParamData()),
                    new ParameterRawData(ParameterNames.FanSpeedMaxInDemandTemp, FANTemperatureSetting.GetParamData()),

                    new ParameterRawData(ParameterNames.ExtractFanSpeedRatioExtract1, FANUserSetting1.SpeedRatioExtract.ToRaw()),
                    new ParameterRawData(ParameterNames.ExtractFanSpeedRatioExtract2, FANUserSetting2.SpeedRatioExtract.ToRaw()),
                    new ParameterRawData(ParameterNames.SupplyFanSpeedRatioExtract1, FANUserSetting1.SpeedRatioSupply.ToRaw()),
                    new ParameterRawData(ParameterNames.SupplyFanSpeedRatioExtract2, FANUserSetting2.SpeedRatioSupply.ToRaw()),

                    new ParameterRawData(ParameterNames.AdaptiveCO2Value, 0.ToRaw()),

                    new ParameterRawData(ParameterNames.AdaptiveVocValue, 0.ToRaw()),
                    new ParameterRawData(ParameterNames.PreventiveRhSetPoint, 0.ToRaw())
                };
            }
            return retVal;
        }

		/// <summary>
		/// Makes the five steps visible, because both sync handlers skip hidden steps. Each
		/// collection is cleared before it is refilled, so repeated calls do not duplicate entries.
		/// The temperature step joins FansMode only while the 296 or 300 flag is set.
		/// </summary>
		public void BoardSystemHandle(BoardSystem bs)
		{
			FANStep0Setting.IsVisible = true;
			FANStep1Setting.IsVisible = true;
			FANStep2Setting.IsVisible = true;
			FANStep3Setting.IsVisible = true;
			FANStep4Setting.IsVisible = true;
            fans.Clear();
			fans.Add(FANStep4Setting);
			fans.Add(FANStep3Setting);
			fans.Add(FANStep2Setting);
			fans.Add(FANStep1Setting);
			fans.Add(FANStep0Setting);

            fansmode.Clear();
            fansmode.Add(FANDemandSetting);
            fansmode.Add(FANHumiditySetting);
            fansmode.Add(FANVOCSetting);
            fansmode.Add(FANCO2Setting);
			if (IsVersion300 || IsVersion296)
				fansmode.Add(FANTemperatureSetting);

			fansuser.Clear();
			fansuser.Add(FANUserSetting1);
			fansuser.Add(FANUserSetting2);
		}

		/// <summary>
		/// Each assignment raises Role, even when the value is unchanged.
		/// </summary>
		public Roles Role
		{
			get { return roles; }
			set { roles = value; RaisePropertyChanged("Role"); }
		}
    }
}
