using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using System.ComponentModel;
using Valbetra.Dornezo.Configurator.Policy;
using Valbetra.Dornezo.Core;
using Valbetra.Dornezo.Rtdb;
using Valbetra.Dornezo.Configurator.Utils;
using System.Xml.Linq;
using Valbetra.Dornezo.Configurator.Views;
using System.Windows.Controls;
using Valbetra.Dornezo.Rtdb.Models;
using Valbetra.Dornezo.Configurator.Properties;
using System.Windows;
using Unity;
using Valbetra.Dornezo.Configurator.Models;
using System.Windows.Resources;
using GalaSoft.MvvmLight.CommandWpf;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
#if false // A repeat of the class in VocSetpointItemViewModel.cs, left out of the build.
    public class VocSetpointItemViewModel : EnumItemViewModel<VocSetPointKind>
    {
        #region Construct
        public VocSetpointItemViewModel()
        { }
        #endregion
    }
#endif

    /// <summary>
    /// /        SettingsViewModel class
    /// </summary>
    public class SettingsViewModel : CitizenViewModel, ISettingsViewModel
    {
        #region Fields
        public readonly IBoardInfoViewModal boardInfoViewModal;
        private readonly ImportExportFunctionCitizen importExportFunction;
        private readonly ISystemSettings systemSettings;
        private readonly RealTimeDataBase rtdb;
        private readonly RtdbConstStorage rtdbConfig;
        private bool isCanChange;
        private bool isImportExportEnable;
        private bool wasRemove = false;
        private ObservableCollection<SettingPartViewModel> settingParts;
        private SettingPartViewModel currentSettingPart;
        private UIntRtdbDataHandler IsHeaterOutUnit;
        private bool _hac2preheater;
        private bool _isEnaHeaterInsideUnity;
        private bool _isEnaHeaterOutsideUnity;
        private bool _isHeaterInsideUnity;
        private bool _isHeaterOutsideUnity;
        #endregion

        #region Construct
        public SettingsViewModel(IBoardInfoViewModal bivm)
            : base(CitizenId.TabSettings)
        {
            boardInfoViewModal = bivm;
            systemSettings = InstanceManager.Container.Resolve<ISystemSettings>();
            rtdb = InstanceManager.Container.Resolve<RealTimeDataBase>();
            rtdbConfig = InstanceManager.Container.Resolve<RtdbConstStorage>();
            importExportFunction = new ImportExportFunctionCitizen(this);

            NetworkSettingsViewModel = boardInfoViewModal.NetworkSettingsViewModel;
            WeekProgramEditorViewModel = InstanceManager.Container.Resolve<WeekProgramEditorViewModel>();
            House = new HouseSettingsViewModel();
            Bypass = new BypassSettingsViewModel();
            AutoSetpoint = new AutoSetpointSettingsViewModel();
            NightMode = new NightModeViewModal();
            ExternalOverride = new ExternalOverrideSettingsViewModel();
            Afterheat = new AfterheatSettingsViewModel();
            FireDumper = new FireDumperViewModel();
            ComfortTemperature = new ComfortTemperatureViewModel();
            Defrost = new DefrostSettingsViewModel();

            // The first list also holds the fire damper and comfort temperature pages, which the
            // firmware check removes for old boards; UpdateList rebuilds it without them.
            settingParts = new ObservableCollection<SettingPartViewModel>
            {
                new SettingPartViewModel(CitizenId.SettingDateTime, ResetSettingsAvailable.Allowed),
                House,
                new SettingPartViewModel(CitizenId.SettingFilter, ResetSettingsAvailable.Allowed),
                new SettingPartViewModel(CitizenId.SettingUnitSettings, ResetSettingsAvailable.Allowed),
                new SettingPartViewModel(CitizenId.SettingWeekProg11, ResetSettingsAvailable.Allowed),
                new SettingPartViewModel(CitizenId.SettingUnitType, ResetSettingsAvailable.Allowed),
                new SettingPartViewModel(CitizenId.SettingTcpIp, ResetSettingsAvailable.Allowed),
                Bypass,
                AutoSetpoint,
                NightMode,
                ExternalOverride,
                Afterheat,
                FireDumper,
                ComfortTemperature,
                new SettingPartViewModel(CitizenId.SettingFanSteps, ResetSettingsAvailable.Allowed),
                Defrost
            };
            if (!systemSettings.CustomerSettings.IsBypassInclude)
            {
                settingParts.Remove(Bypass);
            }
            currentSettingPart = settingParts[0];

            SaveSettingsCommand = new RelayCommand(OnSave, CanSave);
            LoadSettingsCommand = new RelayCommand(OnLoad, CanLoad);
            ResetSettingsCommand = new RelayCommand(OnReset, CanReset);
            ExportSettingsCommand = new RelayCommand(OnExport);
            ImportSettingsCommand = new RelayCommand(OnImport);

            // Changes are possible while a session with the board runs. The fire damper page is
            // no observer of its own, so its informed objects are handed on here.
            var sessionStarted = new InformedObject(ApplicationEventTypes.SessionStarted);
            sessionStarted.Informed += OnLoadStarted;
            var sessionStopped = new InformedObject(ApplicationEventTypes.SessionStopped);
            sessionStopped.Informed += OnLoadFinished;
            InformedObjects = new IInformedObject[] { sessionStarted, sessionStopped }.Concat(FireDumper.InformedObjects).ToArray();
        }
        #endregion

        public bool Is04Hours
        {
            get { return WeekProgramEditorViewModel.Is04Hours; }
        }

        public bool Is44Hours
        {
            get { return WeekProgramEditorViewModel.Is44Hours; }
        }



        #region Properties
        public bool IsImportExportEnable
        {
            get { return isImportExportEnable; }
            private set
            {
                isImportExportEnable = value;
                RaisePropertyChanged("IsImportExportEnable");
            }
        }

        /// <summary>
        /// Set by the firmware handler as well as from outside, and announced only by the handler.
        /// </summary>
        public bool IsOldVersion { get; set; }



        #endregion

        #region Public api

        public ICommand ExportSettingsCommand { get; private set; }
        public ICommand ImportSettingsCommand { get; private set; }
        public uint FWVer { get; set; }
        public ushort FW { get; set; }
        /// <summary>
        /// Rebuilds the page list from scratch. The bypass page is dropped when the customer
        /// settings exclude it. Selecting the first page also raises PartChanged.
        /// </summary>
        public void UpdateList()
        {
            ObservableCollection<SettingPartViewModel> parts = new ObservableCollection<SettingPartViewModel>()
            {
                new SettingPartViewModel(CitizenId.SettingDateTime,ResetSettingsAvailable.Allowed),
                          this.House,
                          new SettingPartViewModel(CitizenId.SettingFilter,  ResetSettingsAvailable.Allowed),
                          new SettingPartViewModel(CitizenId.SettingUnitSettings,  ResetSettingsAvailable.Allowed),
                          new SettingPartViewModel(CitizenId.SettingWeekProg11,  ResetSettingsAvailable.Allowed),
                          new SettingPartViewModel(CitizenId.SettingUnitType,  ResetSettingsAvailable.Allowed),

                          new SettingPartViewModel(CitizenId.SettingTcpIp,  ResetSettingsAvailable.Allowed),
                          this.Bypass,
                          this.AutoSetpoint,
                          this.NightMode,  
                          this.ExternalOverride,
                          Afterheat,
                          new SettingPartViewModel(CitizenId.SettingFanSteps,ResetSettingsAvailable.Allowed),
                          this.Defrost
                       };
            if (!systemSettings.CustomerSettings.IsBypassInclude)
            {
                parts.Remove(this.Bypass);
            }
            this.settingParts = parts;
            if (parts.Count > 0)
            {
                CurrentSettingPart = settingParts[0];
            }
            RaisePropertyChanged("SettingParts");
        }

        /// <summary>
        /// IsHeaterOutUnit must be assigned before AttachHandlers, because the handlers subscribe
        /// to its Changed event.
        /// </summary>
        public void SetDepending(DataManager dataManager)
        {
            IsHeaterOutUnit = dataManager.IsHeaterOutUnit;
            AttachHandlers(dataManager.FirmwareVer, dataManager.Hac1Components, dataManager.SystemID);
        }

        public event Action<IEnumerable<ParameterRawData>> RestoreToDefaults;

        public IBoardInfoViewModal BoardInfoViewModal
        {
            get { return boardInfoViewModal; }
        }

        public NetworkSettingsViewModel NetworkSettingsViewModel { get; private set; }

        public WeekProgramEditorViewModel WeekProgramEditorViewModel { get; private set; }

        public IEnumerable<SettingPartViewModel> SettingParts
        {
            get { return settingParts; }
        }

        public SettingPartViewModel CurrentSettingPart
        {
            get { return currentSettingPart; }
            // The requery is needed because CanReset depends on the current page.
            set
            {
                currentSettingPart = value;
                OnPartChanged(currentSettingPart);
                RaisePropertyChanged("CurrentSettingPart");
                CommandManager.InvalidateRequerySuggested();
            }
        }

        public NightModeViewModal NightMode { get; private set; }
        public AfterheatSettingsViewModel Afterheat { get; private set; }
        public FireDumperViewModel FireDumper { get; private set; }
        public HouseSettingsViewModel House { get; private set; }
        public ExternalOverrideSettingsViewModel ExternalOverride { get; private set; }
        public ComfortTemperatureViewModel ComfortTemperature { get; private set; }
        public BypassSettingsViewModel Bypass { get; private set; }
        public AutoSetpointSettingsViewModel AutoSetpoint { get; private set; }
        public DefrostSettingsViewModel Defrost { get; private set; }

        public ICommand SaveSettingsCommand { get; private set; }
        public ICommand LoadSettingsCommand { get; private set; }
        public ICommand ResetSettingsCommand { get; private set; }

        public event Action<IEnumerable<ParameterRawData>> SaveRequest;
        public event Action SaveWp11Request;
        public event Action LoadWp11Request;
        public event Action<SettingPartViewModel> PartChanged;
        public event Action<IEnumerable<ParameterNames>> LoadRequest;

        public IEnumerable<IInformedObject> InformedObjects { get; private set; }

        public event Action<ParameterRawData[]> WriteRequest;

        public void CurrentPart()
        {
            OnPartChanged(currentSettingPart);
            RaisePropertyChanged("CurrentSettingPart");
        }

        public void WeekProgramEditorSet4Hours()
        {
        }

        public void WeekProgramShowMessage()
        {
            WeekProgramEditorViewModel.WeekProgramShowMessage();
        }

        private void AttachHandlers(UIntRtdbDataHandler FirmwareVer, ActiveComponetsRtdbDataHandler Hac1Components, SystemIdRtdbDataHandler systemId)
        {
            // Firmware values below 583 lose the fire damper and comfort temperature pages.
            // wasRemove limits this to the first such change, and Remove on a page that is not in
            // the list does nothing.
            FirmwareVer.Changed += () =>
            {
                FWVer = FirmwareVer.Value;
                IsOldVersion = FirmwareVer.Value < 583u;
                if (IsOldVersion && !wasRemove)
                {
                    settingParts.Remove(FireDumper);
                    settingParts.Remove(ComfortTemperature);
                    wasRemove = true;
                    RaisePropertyChanged("SettingParts");
                }
                RaisePropertyChanged("IsOldVersion");
            };
            // Controller value 0 means the heater is inside the unit and 1 means outside. The
            // placement fields are assigned directly, not through the setters, so a value read
            // from the controller does not write PreheaterBoardComponent.IsSelected back.
            IsHeaterOutUnit.Changed += () =>
            {
                IsEnaHeaterInsideUnity = IsHeaterOutUnit.Value == 0u;
                IsEnaHeaterOutsideUnity = IsHeaterOutUnit.Value == 1u;
                _isHeaterInsideUnity = BoardInfoViewModal.PreheaterBoardComponent.IsSelected && IsHeaterOutUnit.Value == 0u;
                _isHeaterOutsideUnity = BoardInfoViewModal.PreheaterBoardComponent.IsSelected && IsHeaterOutUnit.Value == 1u;
                RaisePropertyChanged("IsHeaterInsideUnity");
                RaisePropertyChanged("IsHeaterOutsideUnity");
            };
            Hac1Components.Changed += () =>
            {
                Hac2Preheater = Hac1Components.CheckComponent(Components.PreHeater);
            };
            // EnaPreheater depends on the current unit, so a new system id can change it.
            systemId.Changed += () =>
            {
                RaisePropertyChanged("EnaPreheater");
            };
        }

        /// <summary>
        /// Always true.
        /// </summary>
        public bool ShowPreheater
        {
            get { return true; }
        }

        /// <summary>
        /// Raises a change only when the value actually differs.
        /// </summary>
        public bool Hac2Preheater
        {
            get { return _hac2preheater; }
            set
            {
                if (_hac2preheater != value)
                {
                    _hac2preheater = value;
                    RaisePropertyChanged("Hac2Preheater");
                }
            }
        }

        /// <summary>
        /// While the current unit enables a preheater, both placements are offered. The stored flag
        /// only matters when it does not.
        /// </summary>
        public bool IsEnaHeaterInsideUnity
        {
            get
            {
                if (EnaPreheater)
                {
                    return true;
                }
                return _isEnaHeaterInsideUnity;
            }
            set
            {
                if (_isEnaHeaterInsideUnity != value)
                {
                    _isEnaHeaterInsideUnity = value;
                }
                RaisePropertyChanged("IsHeaterInsideUnity");
                RaisePropertyChanged("IsEnaHeaterInsideUnity");
            }
        }

        public bool IsEnaHeaterOutsideUnity
        {
            get
            {
                if (EnaPreheater)
                {
                    return true;
                }
                return _isEnaHeaterOutsideUnity;
            }
            set
            {
                if (_isEnaHeaterOutsideUnity != value)
                {
                    _isEnaHeaterOutsideUnity = value;
                }
                RaisePropertyChanged("IsHeaterOutsideUnity");
                RaisePropertyChanged("IsEnaHeaterOutsideUnity");
            }
        }

        /// <summary>
        /// Without EnaPreheater, the placement follows the board's preheater selection and the
        /// enable flag. With it, the placement comes from the stored choice.
        /// </summary>
        public bool IsHeaterInsideUnity
        {
            get
            {
                if (!EnaPreheater)
                {
                    return BoardInfoViewModal.PreheaterBoardComponent.IsSelected && IsEnaHeaterInsideUnity;
                }
                return _isHeaterInsideUnity;
            }
            // Choosing one placement clears the other. Clearing one leaves the other as it was, so
            // the board's preheater selection ends up false only when both are false.
            set
            {
                _isHeaterInsideUnity = value;
                if (_isHeaterInsideUnity)
                {
                    _isHeaterOutsideUnity = !value;
                }
                BoardInfoViewModal.PreheaterBoardComponent.IsSelected = _isHeaterOutsideUnity || _isHeaterInsideUnity;
                RaisePropertyChanged("IsHeaterInsideUnity");
                RaisePropertyChanged("IsHeaterOutsideUnity");
            }
        }

        public bool IsHeaterOutsideUnity
        {
            get
            {
                if (!EnaPreheater)
                {
                    return BoardInfoViewModal.PreheaterBoardComponent.IsSelected && IsEnaHeaterOutsideUnity;
                }
                return _isHeaterOutsideUnity;
            }
            set
            {
                _isHeaterOutsideUnity = value;
                if (_isHeaterOutsideUnity)
                {
                    _isHeaterInsideUnity = !value;
                }
                BoardInfoViewModal.PreheaterBoardComponent.IsSelected = _isHeaterOutsideUnity || _isHeaterInsideUnity;
                RaisePropertyChanged("IsHeaterInsideUnity");
                RaisePropertyChanged("IsHeaterOutsideUnity");
            }
        }

        /// <summary>
        /// Read on each access for the current unit, so it always reflects the latest unit change.
        /// </summary>
        public bool EnaPreheater
        {
            get { return systemSettings.GetUnitSettings(systemSettings.CurrentUnit).EnaPreheater; }
        }

        private bool CanLoad()
        {
            return isCanChange;
        }

        private bool CanReset()
        {
            if (currentSettingPart == null)
            {
                return false;
            }

            return currentSettingPart.ResetAvialable == ResetSettingsAvailable.Allowed;
        }

        private bool CanSave()
        {
            return isCanChange;
        }

        /// <summary>
        /// Export installer parameters
        /// </summary>
        private void ExportInstaller()
        {
            ParameterRawData[] prdList = null;

            // The installer template is an embedded resource. Only the parameters it lists,
            // filtered to those writable for installers, are exported. If the resource is missing,
            // no dialog is shown.
            var uri = new Uri(@"pack://application:,,,/" + App.AppName + ";component/Resource/rtdb/RTDBInstaller.xml", UriKind.Absolute);
            StreamResourceInfo info = Application.GetResourceStream(uri);
            if (info != null)
            {
                var sr = new System.IO.StreamReader(info.Stream);
                XDocument xdoc = XDocument.Load(sr);
                sr.Close();

                var handler = new XmlRtdbHandler();
                RtbdXmlImportResult result = handler.Import(xdoc);

                prdList = handler.OnlyWritableForInstaller(result, rtdbConfig);

            }
            if (prdList != null)
            {
                var dialog = new Microsoft.Win32.SaveFileDialog();

                // Set filter for file extension and default file extension
                dialog.DefaultExt = ".xml";
                dialog.Filter = Resources.Database_RtdbDataFileFilter;
                dialog.Title = Resources.Setting_Installer_Export_file_title;
                dialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                // Default file name
                dialog.FileName = string.Format("{0}_{1}_{2}.xml", Resources.Setting_Installer_RtdbDataDialogTitle, boardInfoViewModal.CurrentBoard.BoardName, RtdbDataConverter.GetFirmvareVersion(FWVer));

                // Show save file dialog box
                dialog.AddExtension = true;
                bool? result = dialog.ShowDialog();

                // Process save file dialog box results
                if (result == true)
                {
                    // Save document
                    SaveRtdbForInstaller(dialog.FileName, prdList);
                }
            }
        }
        /// <summary>
        /// Returns -1 when the name is absent. It also returns -1 when the lookup throws, for
        /// example on a null list, so callers only need to test for -1.
        /// </summary>
        private int GetIndex(ParameterRawData[] list, ParameterNames name)
        {
            int index = -1;
            try
            {
                index = list.ToList().FindIndex(x => x.Name == name);
            }
            catch (Exception)
            {
            }
            return index;
        }

        /// <summary>
        /// Import installer parameters
        /// </summary>
        /// <returns>imported parameters, or null on failure</returns>
        private ParameterRawData[] ImportInstaller(bool withoutupdate)
        {
            string importTitle = Resources.Setting_Installer_ImportRtdbDataDialogTitle;
            if (withoutupdate)
            {
                importTitle = Resources.Settings_ImportDataRtdbIdInstallerWarningMessage;
            }
            // Create OpenFileDialog
            var dialog = new Microsoft.Win32.OpenFileDialog()
            {
                // Set filter for file extension and default file extension
                DefaultExt = ".xml",
                Filter = Resources.Database_RtdbDataFileFilter,
                Title = importTitle,
                InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop),
                FileName = Resources.Setting_Installer_RtdbDataDialogTitle + ".xml",
            };



            // Show open file dialog box
            bool? result = dialog.ShowDialog();
            if (result == true)
            {
                var handler = new XmlRtdbHandler();
                try
                {
                    XDocument xdoc = XDocument.Load(dialog.FileName);
                    RtbdXmlImportResult importResult = handler.Import(xdoc);
                    var config = rtdb.RTDBgenerateVers.Data;
                    ParameterRawData[] prdList = handler.OnlyWritableForInstaller(importResult, rtdbConfig);



                    // The unit id is carried in the top byte of the raw value. For example, a raw
                    // value of 0x03000000 shifted right by 24 gives unit 3. A file made for
                    // another unit is refused, and both unit names are shown.
                    int index = GetIndex(prdList, ParameterNames.prmSystemId);
                    if (index != -1)
                    {
                        byte selectedID = (byte)(prdList[index].Data.RawValue >> 24);
                        if (selectedID != systemSettings.CurrentUnit)
                        {
                            string currentName = systemSettings.GetUnitSettings(systemSettings.CurrentUnit).UnitName;
                            string newName = systemSettings.GetUnitSettings(selectedID).UnitName;
                            CustomMessageBox.Show(string.Format(Resources.Settings_ImportDataRtdbIdInstallerWarningMessage, currentName, newName), Resources.Database_ImportDataRtdbIdWarningMessagTitle, MessageBoxButton.OK, MessageBoxImage.Error);
                            return null;
                        }
                    }

                    // The firmware version entry is taken out of the list before the comparison,
                    // so it is never written back to the controller. It must match FWVer exactly.
                    index = GetIndex(prdList, ParameterNames.prmFirmWareVersion);
                    if (index != -1)
                    {
                        var config_vers = prdList[index].Data.RawValue;
                        var lst = prdList.ToList();
                        lst.RemoveAt(index);
                        prdList = lst.ToArray();
                        if (FWVer != config_vers)
                        {
                            CustomMessageBox.Show(Resources.Export_FWaredifferent, Resources.Database_ImportDataRtdbIdWarningMessagTitle, MessageBoxButton.OK, MessageBoxImage.Error);
                            return null;
                        }
                    }
                    else
                    {
                        if (CustomMessageBox.Show(Resources.ImportInstaller_UnknownVersion, Resources.Database_ImportDataRtdbIdWarningMessagTitle, MessageBoxButton.YesNo, MessageBoxImage.Error) == MessageBoxResult.No)
                        {
                            return null;
                        }
                    }

                    // With withoutupdate the checked parameters are only returned. Otherwise they
                    // are written straight away through WriteRequest.
                    if (!withoutupdate)
                    {
                        RaiseWriteRequest(prdList);
                    }

                    return prdList;
                }
                catch (Exception ex)
                {
                    string message = Resources.Database_ImportErrorMessage + ex.Message;
                    NLog.LogManager.GetCurrentClassLogger().Error(message, ex);
                    CustomMessageBox.Show(message, Resources.Database_ImportErrorMessageTitle, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            return null;
        }

        private void OnExport()
        {
            ExportInstaller();
        }

        private void OnImport()
        {
            ImportInstaller(false);
        }

        /// <summary>
        /// The week program is requested separately, and before the reload. The board system type
        /// is reset before every parameter name is requested.
        /// </summary>
        private void OnLoad()
        {
            OnLoadWp11();
            boardInfoViewModal.ResetSystemType();
            var prnNames = (ParameterNames[])Enum.GetValues(typeof(ParameterNames));
            RaiseLoadRequest(prnNames);
        }

        /// <summary>
        /// These two handlers toggle the flag behind CanLoad and CanSave, and the requery makes the
        /// commands re-evaluate it.
        /// </summary>
        private void OnLoadFinished(object sender, InformedEventArgs args)
        {
            isCanChange = false;
            CommandManager.InvalidateRequerySuggested();
        }

        private void OnLoadStarted(object sender, InformedEventArgs args)
        {
            isCanChange = true;
            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// Each raiser copies the event to a local first, so a subscriber leaving between the null
        /// check and the call cannot cause a null call.
        /// </summary>
        private void OnLoadWp11()
        {
            Action handler = LoadWp11Request;
            if (handler != null) handler();
        }

        private void OnPartChanged(SettingPartViewModel partVM)
        {
            var handler = PartChanged;
            if (handler != null) handler(partVM);
        }

        /// <summary>
        /// Page-specific resets run first. After that, when TypeReset is 0, any page sends
        /// prmResetOfNonAluminiumPIDs with value 2 and reloads all parameters. The fan steps air
        /// flow reset comes after that reload.
        /// </summary>
        private void OnReset()
        {
            if (currentSettingPart == null)
            {
                return;
            }
            currentSettingPart.OnReset();
            if (currentSettingPart.Id == CitizenId.SettingFilter)
            {
                boardInfoViewModal.OnResetSettings();
            }
            if (currentSettingPart.Id == CitizenId.SettingUnitType)
            {
                boardInfoViewModal.OnResetBoardName();
            }
            if (currentSettingPart.Id == CitizenId.SettingTcpIp)
            {
                // The network defaults come from the customer settings only when TypeReset is 1.
                if (systemSettings.CustomerSettings.TypeReset == 1)
                {
                    this.NetworkSettingsViewModel.ResetNetworkSetting(systemSettings.CustomerSettings.prmDHCPEN, systemSettings.CustomerSettings.prmDefaultIPAddress, systemSettings.CustomerSettings.prmDefaultIPMask, systemSettings.CustomerSettings.prmDefaultIPGateway);
                }
            }
            if (currentSettingPart.Id == CitizenId.SettingDateTime)
            {
                boardInfoViewModal.OnResetDayLightSaving();

            }
            if (currentSettingPart.Id == CitizenId.SettingWeekProg11)
            {
                boardInfoViewModal.WeekProgramEditorViewModel.ResetWeekProgram(systemSettings.CustomerSettings.prmWeek);
            }
            // Resetting unit settings re-enables bypass and reselects the preheater board
            // component.
            if (currentSettingPart.Id == CitizenId.SettingUnitSettings)
            {
                this.Bypass.IsBypassEdabled = true;
                boardInfoViewModal.PreheaterBoardComponent.IsSelected = true;
            }
            if (systemSettings.CustomerSettings.TypeReset == 0)
            {
                var prds = new ParameterRawData[] { new ParameterRawData(ParameterNames.prmResetOfNonAluminiumPIDs, RtdbDataConverter.ToRaw(2u)) };
                this.OnRestoreToDefaults(prds);
                this.OnLoad();
            }
            if (currentSettingPart.Id == CitizenId.SettingFanSteps)
            {
                this.House.OnResetAirFlow();
            }
        }

        private void OnRestoreToDefaults(IEnumerable<ParameterRawData> prdsData)
        {
            var handler = RestoreToDefaults;
            if (handler != null) handler(prdsData);
        }

        private void OnSave()
        {
            // currentSettingPart must be set before a save. Every path ends in a full reload, even
            // when nothing was sent: the week program page saves through its own request, and an
            // id with no case leaves dataToSave null.
            IEnumerable<ParameterRawData> dataToSave = null;
            switch (currentSettingPart.Id)
            {
                case CitizenId.SettingWeekProg11:
                    OnSaveWp11();
                    break;
                case CitizenId.SettingFilter:
                    dataToSave = this.boardInfoViewModal.GetRtdbData().Where(p => p.Name == ParameterNames.BoardFilterDefaultTime);
                    break;
                case CitizenId.SettingDateTime:
                    dataToSave = this.boardInfoViewModal.GetRtdbData().Where(p => p.Name == ParameterNames.DaylightSaving);
                    break;
                case CitizenId.SettingAfterheat:
                    dataToSave = Afterheat.GetRtdbData();
                    break;
                case CitizenId.SettingTcpIp:
                    dataToSave = this.NetworkSettingsViewModel.GetRtdbData();
                    break;
                case CitizenId.SettingUnitType:
                    dataToSave = boardInfoViewModal.GetRtdbDataForUnitTypeTab();
                    break;
                case CitizenId.SettingUnitSettings:
                    // The unit settings page writes three things together: the system id from the
                    // board data, the bypass values and, when the current unit enables a
                    // preheater, prmHeaterOutUnit (0 inside the unit, 1 outside).
                    var listsettings = new List<ParameterRawData>(boardInfoViewModal.GetRtdbData().Where(p => p.Name == ParameterNames.prmSystemId));
                    listsettings.AddRange(Bypass.GetRtdbData());
                    if (EnaPreheater)
                    {
                        if (IsHeaterInsideUnity)
                        {
                            listsettings.Add(new ParameterRawData(ParameterNames.prmHeaterOutUnit, RtdbDataConverter.ToRaw((uint)0)));
                        }
                        if (IsHeaterOutsideUnity)
                        {
                            listsettings.Add(new ParameterRawData(ParameterNames.prmHeaterOutUnit, RtdbDataConverter.ToRaw((uint)1)));
                        }
                        // With neither placement chosen, the handler's default value is written,
                        // so the parameter is always sent while EnaPreheater is true.
                        if (!IsHeaterInsideUnity && !IsHeaterOutsideUnity)
                        {
                            listsettings.Add(new ParameterRawData(ParameterNames.prmHeaterOutUnit, RtdbDataConverter.ToRaw(IsHeaterOutUnit.Def)));
                        }
                    }
                    dataToSave = listsettings;
                    break;
                case CitizenId.SettingHouse:
                    dataToSave = House.GetRtdbData();
                    break;
                case CitizenId.SettingBypass:
                    dataToSave = Bypass.GetRtdbData();
                    break;
                case CitizenId.SettingAutoSetpointDemand:
                    dataToSave = AutoSetpoint.GetRtdbData();
                    break;
                case CitizenId.SettingExternalOverride:
                    dataToSave = ExternalOverride.GetRtdbData();
                    break;
                // Fan steps saves the same House data as the house page.
                case CitizenId.SettingFanSteps:
                    dataToSave = House.GetRtdbData();
                    break;
                case CitizenId.SettingDefrost:
                    dataToSave = Defrost.GetRtdbData();
                    break;
                case CitizenId.SettingNightMode:
                    dataToSave = NightMode.GetRtdbData();
                    break;
                case CitizenId.SettingFireDumper:
                    dataToSave = FireDumper.GetRtdbData();
                    break;
                case CitizenId.SettingComfortTemperature:
                    dataToSave = ComfortTemperature.GetRtdbData();
                    break;
            }

            if (dataToSave != null)
            {
                OnSaveRequest(dataToSave);

            }
            OnLoad();
        }

        private void OnSaveRequest(IEnumerable<ParameterRawData> prmRawData)
        {
            Action<IEnumerable<ParameterRawData>> handler = SaveRequest;
            if (handler != null) handler(prmRawData);
        }

        private void OnSaveWp11()
        {
            Action handler = SaveWp11Request;
            if (handler != null) handler();
        }

        private void RaiseLoadRequest(IEnumerable<ParameterNames> parameterNamesForReadDataFromRtdb)
        {
            Action<IEnumerable<ParameterNames>> handler = LoadRequest;
            if (handler != null) handler(parameterNamesForReadDataFromRtdb);
        }

        private void RaiseWriteRequest(ParameterRawData[] prds)
        {
            Action<ParameterRawData[]> handler = WriteRequest;
            if (handler != null) handler(prds);
        }

        private void SaveRtdbForInstaller(string fileName, ParameterRawData[] paramistaller)
        {
            var handler = new XmlRtdbHandler();
            // Values are taken from the current database buffer when the file is saved, tagged
            // with the database generation id. Write failures are logged and shown, and no
            // exception escapes.
            XDocument xdoc = handler.ExportforInstaller(rtdbConfig.DbGenerationId, rtdb.GetBuffer(), paramistaller);
            try
            {
                xdoc.Save(fileName);
            }
            catch (Exception ex)
            {
                string message = Resources.Database_ExportErrorMessage + ex.Message;
                NLog.LogManager.GetCurrentClassLogger().Error(message, ex);
                CustomMessageBox.Show(message, Resources.Database_ExportErrorMessageTitle, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        #endregion

        /// <summary>
        /// ImportExportFunctionCitizen citizen class
        /// </summary>
        private sealed class ImportExportFunctionCitizen : ICitizen
        {
            #region Fields
            private readonly SettingsViewModel target;
            #endregion

            #region Construct
            internal ImportExportFunctionCitizen(SettingsViewModel target)
            {
                this.target = target;
                InstanceManager.Container.Resolve<IPoliceman>().Register(this);
            }
            #endregion

            #region Api methods

            public void Arrest()
            {
                IsFree = false;
            }

            public void Release()
            {
                IsFree = true;
            }
            #endregion

            #region Properties
            /// <summary>
            /// Reads back the view model's flag, so the view model and the citizen always agree.
            /// </summary>
            public bool IsFree
            {
                get { return target.IsImportExportEnable; }
                private set { target.IsImportExportEnable = value; }
            }

            public bool IsBusy { get; set; }

            public CitizenId Id
            {
                get { return CitizenId.SettingImportExport; }
            }

            #endregion
        }
    }
}
