/*
 * Settings page for the DI1 and DI2 override modes, kept in step with the data manager. Mode
 * parameters select list items. The fireplace parameter flags the kitchen items so choosing one
 * can warn. The firmware version rebuilds both lists from the full copies taken at construction
 * and sets the version flags the view binds to. GetRtdbData returns the two selected values for
 * writing back. OnReset selects defaults or stored customer values, depending on TypeReset.
 */
using System.Collections.Generic;
using Valbetra.Dornezo.Configurator.Models;
using Valbetra.Dornezo.Configurator.Policy;
using Valbetra.Dornezo.Core;
using Valbetra.Dornezo.Rtdb;
using Valbetra.Dornezo.Rtdb.Models;
using Microsoft.Practices.Unity;
using System.Collections.ObjectModel;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public class ExternalOverrideSettingsViewModel : SettingPartViewModel, IRtdbDependent, IRtdbUpdates
    {
        private readonly ISystemSettings systemSettings;
        private readonly Di1ViewModelManager di1;
        private readonly Di2ViewModelManager di2;
        // The full item lists from the managers' constructors; each firmware version trims a copy.
        private readonly List<Di1ItemViewModel> allDi1;
        private readonly List<Di2ItemViewModel> allDi2;
		/// <summary>
		/// Starts at 0, so a first FireplacePresent value of 0 triggers no rebuild.
		/// </summary>
		private int fireplacepresent;
        private bool isVersion269;
        private bool isVersion277;
        private bool isVersion296;
        private bool isVersion300;
        /// <summary>
        /// True until a firmware version has been reported.
        /// </summary>
        private bool isOldVersion = true;
        /// <summary>
        /// The full lists are copied before any firmware handler replaces CollectionItems. Every
        /// later trim starts from these copies.
        /// </summary>
        public ExternalOverrideSettingsViewModel()
            : base(CitizenId.SettingExternalOverride, ResetSettingsAvailable.Allowed)
        {
            systemSettings = InstanceManager.Container.Resolve<ISystemSettings>();
            di1 = new Di1ViewModelManager();
            di2 = new Di2ViewModelManager();
            allDi1 = new List<Di1ItemViewModel>(di1.CollectionItems);
            allDi2 = new List<Di2ItemViewModel>(di2.CollectionItems);
        }
      
        /// <summary>
        /// The two checks are independent. TypeReset 0 runs the base reset and picks FanStepZero on
        /// both inputs. TypeReset 1 restores the stored customer modes. Any other value does
        /// nothing.
        /// </summary>
        public override void OnReset()
        {
            if (systemSettings.CustomerSettings.TypeReset == 0)
            {
                base.OnReset();
                DI1.SetSelected(DigitalInput1Kind.FanStepZero);
                DI2.SetSelected(DigitalInput2Kind.FanStepZero);
            }

            if (systemSettings.CustomerSettings.TypeReset == 1)
            {
                // The stored integers are cast to the enums. A value that is not in the current
                // list leaves that selection unchanged, because SetSelected finds no match.
                DI1.SetSelected((DigitalInput1Kind)(systemSettings.CustomerSettings.prmDI1OverrideUsingMode));
                DI2.SetSelected((DigitalInput2Kind)systemSettings.CustomerSettings.prmDI2OverrideUsingMode);
            }
        }

        public Di1ViewModelManager DI1
        {
            get { return di1; }
        }

        public Di2ViewModelManager DI2
        {
            get { return di2; }
        }

        public void SetDepending(DataManager dataManager)
        {
            // Data-manager updates select through SetSelected, so Changed fires but IsUserChanged
            // is not set.
            dataManager.DI1OverrideUsingMode.Changed += () => { DI1.SetSelected((DigitalInput1Kind) dataManager.DI1OverrideUsingMode.Value); };
            dataManager.DI2OverrideUsingMode.Changed += () => { DI2.SetSelected((DigitalInput2Kind) dataManager.DI2OverrideUsingMode.Value); };

            dataManager.FireplacePresent.Changed += () =>
            {
                // Only a change from the last seen value rebuilds the lists.
                if (fireplacepresent != dataManager.FireplacePresent.Value)
                {

                    // The new collections hold the same item objects. Flags set here therefore
                    // also stay on the items in allDi1 and allDi2 and survive later firmware
                    // trims.
                    var di1Item = new ObservableCollection<Di1ItemViewModel>(di1.CollectionItems);
                    var di2Item = new ObservableCollection<Di2ItemViewModel>(di2.CollectionItems);
                    fireplacepresent = (int) dataManager.FireplacePresent.Value;

                    // Indices 8 and 9 are only touched when both lists have at least 10 items. In
                    // the full Di2 list these are Kitchen1 and Kitchen2. After the older-firmware
                    // trim each list has fewer items, so nothing is flagged. A value other than 0
                    // or 1 leaves the flags as they were.
                    if ((di1Item.Count > 9) && (di2Item.Count > 9))
                    {
                        if (fireplacepresent == 1) // Present
                        {
                            di1Item[8].FirePlaceIsPresent = true;
                            di1Item[9].FirePlaceIsPresent = true;
                            di2Item[8].FirePlaceIsPresent = true;
                            di2Item[9].FirePlaceIsPresent = true;
                        }
                        if (fireplacepresent == 0) // Not present
                        {
                            di1Item[8].FirePlaceIsPresent = false;
                            di1Item[9].FirePlaceIsPresent = false;
                            di2Item[8].FirePlaceIsPresent = false;
                            di2Item[9].FirePlaceIsPresent = false;
                        }
                    }    
                       
                    // Replacing the collections does not change Selected. UpdateView then raises
                    // Changed with the existing selection.
                    di1.CollectionItems = di1Item;
                    di2.CollectionItems = di2Item;
                    di1.UpdateView();
                    di2.UpdateView();
                    RaisePropertyChanged("DI1");
                    RaisePropertyChanged("DI2");
                }
            };

            // FirmwareVersion and the Version constants come from the base class. Only a changed
            // version rebuilds the lists.
            dataManager.FirmwareVer.Changed += () =>
            {
                if (FirmwareVersion != dataManager.FirmwareVer.Value)
                {
                    FirmwareVersion = dataManager.FirmwareVer.Value;
                    IsVersion269 = FirmwareVersion <= Version269;
                    IsVersion277 = FirmwareVersion >= Version277;
                    // These go through the properties, so bound views are notified of the change.
                    IsVersion296 = FirmwareVersion > Version296;
                    IsVersion300 = FirmwareVersion >= Version300;
                    // Each rebuild starts from the full lists, so trims never compound across
                    // version changes.
                    var di1Item = new ObservableCollection<Di1ItemViewModel>(allDi1);
                    var di2Item = new ObservableCollection<Di2ItemViewModel>(allDi2);
                    // For the 12-item Di2 list, removing index 8 four times drops Kitchen1,
                    // Kitchen2, Userdefined1 and Userdefined2. That leaves FanStepZero through
                    // SafetyShutdown, 8 items.
                    if (IsVersion269)
                    {
                        // Remove the four overrides from index 8 on
                        di1Item.RemoveAt(8);                  
                        di1Item.RemoveAt(8);
                        di1Item.RemoveAt(8);
                        di1Item.RemoveAt(8);
                        di2Item.RemoveAt(8);
                        di2Item.RemoveAt(8);
                        di2Item.RemoveAt(8);
                        di2Item.RemoveAt(8);
                    }
                    // The field isVersion300 was already updated by the property setter above.
                    // Removing index 10 twice from the 12-item Di2 list drops Userdefined1 and
                    // Userdefined2, leaving 10 items with the kitchen kinds still at 8 and 9.
                    if (!IsVersion269 && !isVersion300)
                    {
                        // Remove Userdefined1 & 2 Override in >269 && < 300
                        di1Item.RemoveAt(10);
                        di1Item.RemoveAt(10);
                        di2Item.RemoveAt(10);
                        di2Item.RemoveAt(10);
                    }

                    // Selected is not adjusted here and may still hold an item that was trimmed
                    // away.
                    di1.CollectionItems = di1Item;
                    di2.CollectionItems = di2Item;
                    di1.UpdateView();
                    di2.UpdateView();
                    RaisePropertyChanged("DI1");
                    RaisePropertyChanged("DI2");
                    // IsOldVersion goes through its property, so bound views are notified of the
                    // change.
                    IsOldVersion = FirmwareVersion <= Version277;

                    // The blocks run in order and read fields the earlier blocks may have changed,
                    // so at most one of the three flags ends true, with priority 300, then 296,
                    // then 277. For example, if 296 and 277 are both set, the first block is
                    // skipped. The second block clears 277, so the third is skipped, leaving only
                    // IsVersion296.
                    if (isVersion300)
                    {
                        IsVersion296 = false;
                        IsVersion300 = true;
                        IsVersion277 = false;
                    }
                    if (isVersion296)
                    {
                        IsVersion296 = true;
                        IsVersion300 = false;
                        IsVersion277 = false;
                    }
                    if (isVersion277)
                    {
                        IsVersion296 = false;
                        IsVersion300 = false;
                        IsVersion277 = true;
                    }
                }
            };

        }
        /// <summary>
        /// This and the version properties below notify only when the value actually changes.
        /// </summary>
        public bool IsOldVersion
        {
            get { return isOldVersion; }

            set
            {
                if (isOldVersion != value)
                {
                    isOldVersion = value;
                    RaisePropertyChanged("IsOldVersion");
                }
            }
        }

        public bool IsVersion269
        {
            get { return isVersion269; }

            set
            {
                if (isVersion269 != value)
                {
                    isVersion269 = value;
                    RaisePropertyChanged("IsVersion269");
                }
            }
        }

        public bool IsVersion277
        {
            get { return isVersion277; }

            set
            {
                if (isVersion277 != value)
                {
                    isVersion277 = value;
                    RaisePropertyChanged("IsVersion277");
                }
            }
        }

        public bool IsVersion296
        {
            get { return isVersion296; }

            set
            {
                if (isVersion296 != value)
                {
                    isVersion296 = value;
                    RaisePropertyChanged("IsVersion296");
                }
            }
        }

        public bool IsVersion300
        {
            get { return isVersion300; }

            set
            {
                if (isVersion300 != value)
                {
                    isVersion300 = value;
                    RaisePropertyChanged("IsVersion300");
                }
            }
        }

        /// <summary>
        /// Lists only the two mode parameters. Fireplace and firmware values are read through
        /// SetDepending handlers.
        /// </summary>
        public IEnumerable<ParameterNames> GetDependending()
        {
            return new[]
            {
                ParameterNames.DI1OverrideUsingMode,
                ParameterNames.DI2OverrideUsingMode
            };
        }

        /// <summary>
        /// Each selected enum value is cast to uint for the raw data. Both managers need a
        /// selection when this runs, since a null Selected makes the member access throw.
        /// </summary>
        public IEnumerable<ParameterRawData> GetRtdbData()
        {
            return new[]
            {                
                new ParameterRawData(ParameterNames.DI1OverrideUsingMode, RtdbDataConverter.ToRaw((uint)di1.Selected.Value)),
                new ParameterRawData(ParameterNames.DI2OverrideUsingMode, RtdbDataConverter.ToRaw((uint)di2.Selected.Value))
            };
        }

        public void ShowMessage(object sender)
        {
        }       
    }
}
