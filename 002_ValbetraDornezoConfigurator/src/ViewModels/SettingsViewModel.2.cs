/*
 * Drives the settings screen: it builds the ordered list of setting groups, tracks which group is
 * selected, and turns Save, Load and Reset into events that carry parameter names or raw parameter
 * data for other code to act on. Saving collects raw data from the selected group's view model and
 * raises SaveRequest, then reloads by raising LoadWp11Request and a LoadRequest for every
 * ParameterNames value. The isCanChange flag gates the Load and Save commands and is flipped by
 * the load-started and load-finished callbacks. A firmware-version handler removes two groups once
 * when the version counts as old. Import and export move writable database parameters through XML
 * files, and a nested citizen turns that feature on or off when it is released or arrested.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using System.Xml.Linq;
using Valbetra.Dornezo.Configurator.Models;
using Valbetra.Dornezo.Configurator.Policy;
using Valbetra.Dornezo.Configurator.Properties;
using Valbetra.Dornezo.Configurator.Utils;
using Valbetra.Dornezo.Core;
using Valbetra.Dornezo.Core.Commands;
using Valbetra.Dornezo.Rtdb;
using Valbetra.Dornezo.Rtdb.Models;
using Microsoft.Practices.Unity;
using Microsoft.Win32;
using NLog;
using ParameterNames = Valbetra.Dornezo.Rtdb.ParameterNames;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    /// <summary>
    /// Holds the group view models as readonly fields and exposes them through read-only
    /// properties, so OnSave, OnReset and the bindings all act on the same instances that appear in
    /// SettingParts.
    /// </summary>
    public class SettingsViewModel : CitizenViewModel, ISettingsViewModel
    {
        public readonly IBoardInfoViewModal boardInfoViewModal;
        private readonly NetworkSettingsViewModel networkSettingsViewModel;
        /// <summary>
        /// Replaced as a whole by UpdateList and edited in place by the firmware handler;
        /// SettingParts hands out this same instance.
        /// </summary>
        private ObservableCollection<SettingPartViewModel> settingParts;
        private SettingPartViewModel currentSettingPart;
        private readonly ICommand saveCmd;
        private readonly ICommand loadCmd;
        private readonly WeekProgramEditorViewModel weekProgramEditorViewModel;
        private readonly AfterheatSettingsViewModel afterheatViewModel;
        private readonly FireDumperViewModel fireDumperViewModel;
        private readonly HouseSettingsViewModel houseViewModel;
        private readonly ExternalOverrideSettingsViewModel extOverViewModel;
        private readonly BypassSettingsViewModel bypassViewModel;
        private readonly PreheatTestViewModel preheat;
        private readonly AutoSetpointSettingsViewModel autoSetpointViewModel;
        private readonly DefrostSettingsViewModel defrostViewModel;
        private readonly NightModeViewModal nightModeViewModal;
        private readonly ComfortTemperatureViewModel comforttemperatureViewModel;
        /// <summary>
        /// Exposed unchanged through InformedObjects.
        /// </summary>
        private readonly IEnumerable<IInformedObject> io;
        private readonly ISystemSettings systemSettings;

        public ushort FW { get; set; }

        /// <summary>
        /// Builds a new collection in display order and swaps it in rather than editing the old
        /// one, so the SettingParts notification at the end is what makes bindings show the new
        /// list. House, bypass, auto setpoint, night mode, external override, afterheat and defrost
        /// appear as their shared view model instances, while the remaining groups are plain parts
        /// built from an Id that all allow reset.
        /// </summary>
        public void UpdateList()
        {
             
            var Temp = new ObservableCollection<SettingPartViewModel>
            {
                new SettingPartViewModel(CitizenId.SettingDateTime, ResetSettingsAvailable.Allowed),
                houseViewModel,
                new SettingPartViewModel(CitizenId.SettingFilter, ResetSettingsAvailable.Allowed),
                new SettingPartViewModel(CitizenId.SettingUnitSettings, ResetSettingsAvailable.Allowed),
                new SettingPartViewModel(CitizenId.SettingWeekProg11, ResetSettingsAvailable.Allowed),
                new SettingPartViewModel(CitizenId.SettingUnitType, ResetSettingsAvailable.Allowed),
                new SettingPartViewModel(CitizenId.SettingTcpIp, ResetSettingsAvailable.Allowed),
                bypassViewModel,
                autoSetpointViewModel,          
                nightModeViewModal,              
                extOverViewModel,
                afterheatViewModel,
                                            
                new SettingPartViewModel(CitizenId.SettingFanSteps, ResetSettingsAvailable.Allowed),
                defrostViewModel,
             };
          
            // The bypass group is kept only when the customer settings include bypass, and it is
            // removed by reference.
            if (!systemSettings.CustomerSettings.IsBypassInclude)
            {
                Temp.Remove(bypassViewModel);
            }
            
            settingParts = Temp;
            // The first group is selected through the CurrentSettingPart setter, so PartChanged
            // fires and the command states are requeried before the list change is announced.
            if (Temp.Count > 0)
            {
                CurrentSettingPart = settingParts[0];
            }
            RaisePropertyChanged("SettingParts");
        }

        /// <summary>
        /// Reacts to firmware version changes from the data manager; with no call here,
        /// IsOldVersion stays false and no group is removed.
        /// </summary>
        public void SetDepending(DataManager dataManager)
        {
            AttachHandlers(dataManager.FirmwareVer);
        }

        private void AttachHandlers(UIntRtdbDataHandler FirmwareVer)
        {
                     
            // Runs on every version change. For example, 582 gives IsOldVersion true and 583 gives
            // false. Because wasRemove is only ever set to true, the two groups are removed at
            // most once, and a later newer version does not bring them back.
            FirmwareVer.Changed += () =>
            {
                IsOldVersion = FirmwareVer.Value < 583;
                if (IsOldVersion && !wasRemove)
                {
                    // Note: Убираем из перечисленных групп параметров два устаревших флавора (Fire Dumper и Comfort Temperature)
                    //       Для устройсв версией прошивки ниже 5.8.3
                    settingParts.Remove(fireDumperViewModel);
                    settingParts.Remove(comforttemperatureViewModel);
                    wasRemove = true;
                    RaisePropertyChanged("SettingParts");
                }
                // Raised on every change because IsOldVersion is an auto-property that does not
                // notify by itself.
                RaisePropertyChanged("IsOldVersion");
            };
        }

        /// <summary>
        /// Becomes true after the one-time removal of the two older groups and is never cleared in
        /// this class.
        /// </summary>
        bool wasRemove;

        public bool IsOldVersion { get; set; }

        /// <summary>
        /// Reset is available only when a group is selected and that group's ResetAvialable is
        /// Allowed.
        /// </summary>
        bool CanReset()
        {
            if (currentSettingPart == null)
            {
                return false;
            }

            return currentSettingPart.ResetAvialable == ResetSettingsAvailable.Allowed;
        }
        
        /// <summary>
        /// Lets the selected group reset itself first, then adds resets that live outside that
        /// group, chosen by Id, using values from the customer settings. Several Ids can match in
        /// turn, but each part has a single Id, so only one extra branch runs.
        /// </summary>
        void OnReset()
        {
            if (currentSettingPart == null)
            {
                return;
            }

            currentSettingPart.OnReset();

            if (currentSettingPart.Id == CitizenId.SettingFilter)
                boardInfoViewModal.OnResetSettings();

            if (currentSettingPart.Id == CitizenId.SettingUnitType)
                boardInfoViewModal.OnResetBoardName();

            if (currentSettingPart.Id == CitizenId.SettingTcpIp)
            {
                // When TypeReset is 1, the network reset writes the customer default DHCP flag, IP
                // address, mask and gateway.
                if (systemSettings.CustomerSettings.TypeReset == 1)
                {
                    NetworkSettingsViewModel.ResetNetworkSetting(systemSettings.CustomerSettings.prmDHCPEN, systemSettings.CustomerSettings.prmDefaultIPAddress, systemSettings.CustomerSettings.prmDefaultIPMask, systemSettings.CustomerSettings.prmDefaultIPGateway);
                }
            }

            if (currentSettingPart.Id == CitizenId.SettingDateTime)
                boardInfoViewModal.OnResetDayLightSaving();

            if (currentSettingPart.Id == CitizenId.SettingWeekProg11)
            {
                boardInfoViewModal.WeekProgramEditorViewModel.ResetWeekProgram(systemSettings.CustomerSettings.prmWeek);
            }

            // Resetting unit settings turns bypass back on and reselects the preheater board
            // component.
            if (currentSettingPart.Id == CitizenId.SettingUnitSettings)
            {
                bypassViewModel.IsBypassEdabled = true;
                boardInfoViewModal.PreheaterBoardComponent.IsSelected = true;
            }


            // When TypeReset is 0, every reset also asks the listeners to restore defaults with a
            // single EXTINPUT_PROCESS value of 2 converted to raw form, and then reloads
            // everything through OnLoad.
            if (systemSettings.CustomerSettings.TypeReset == 0)
            {
                var prdsData = new[]
                {
                    new ParameterRawData(ParameterNames.EXTINPUT_PROCESS, RtdbDataConverter.ToRaw((uint)2))
                    
                };
                OnRestoreToDefaults(prdsData);
                OnLoad();
            }
        }

        public event Action<IEnumerable<ParameterRawData>> RestoreToDefaults;

        /// <summary>
        /// Copying the delegate to a local before the null check keeps a subscriber that leaves
        /// between the check and the call from causing a null invocation; the other raise methods
        /// use the same pattern.
        /// </summary>
        private void OnRestoreToDefaults(IEnumerable<ParameterRawData> prdsData)
        {
            var handler = RestoreToDefaults;
            if (handler != null) handler.Invoke(prdsData);
        }

        private void OnLoadWp11()
        {
            var handler = LoadWp11Request;
            if (handler != null) handler.Invoke();
        }

        private void OnSaveWp11()
        {
            var handler = SaveWp11Request;
            if (handler != null) handler.Invoke();
        }

        public void WeekProgramShowMessage()
        {
            weekProgramEditorViewModel.WeekProgramShowMessage();
        }
        
        /// <summary>
        /// Makes Load and Save available after a load-started notification;
        /// InvalidateRequerySuggested makes WPF query CanExecute again so the buttons update.
        /// </summary>
        void OnLoadStarted(object sender, InformedEventArgs args)
        {
            isCanChange = true;
            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// Makes Load and Save unavailable again after a load-finished notification.
        /// </summary>
        void OnLoadFinished(object sender, InformedEventArgs args)
        {
            isCanChange = false;
            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// The only condition behind CanLoad and CanSave.
        /// </summary>
        private bool isCanChange;

        bool CanLoad()
        {
            return isCanChange;
        }
        
        bool CanSave()
        {
            return isCanChange;
        }

        /// <summary>
        /// Asks for the week program first, resets the system type on the board info, and then
        /// requests every value of the ParameterNames enum. Enum.GetValues returns an array whose
        /// element type is the enum, so the cast to ParameterNames[] succeeds.
        /// </summary>
        void OnLoad()
        {
            OnLoadWp11();
            boardInfoViewModal.ResetSystemType();
            var parameterNamesForReadDataFromRtdb = (ParameterNames[]) Enum.GetValues(typeof(ParameterNames));
            RaiseLoadRequest(parameterNamesForReadDataFromRtdb);
        }

        /// <summary>
        /// Picks the data to write from the selected group's Id. The week program saves through its
        /// own event and leaves the data null, as does any Id without a case, so no SaveRequest is
        /// raised for them. A reload follows in every case that returns normally.
        /// </summary>
        void OnSave()
        {
            IEnumerable<ParameterRawData> parametersForWriteDataToRtdb = null;
            switch (currentSettingPart.Id)
            {
                case CitizenId.SettingWeekProg11:
                    OnSaveWp11();
                    break;
                case CitizenId.SettingFilter:
                    // Where is lazy, so the filter to the single named parameter runs only when a
                    // SaveRequest subscriber enumerates the result.
                    parametersForWriteDataToRtdb = BoardInfoViewModal.GetRtdbData().Where(p => p.Name == ParameterNames.USR_AIR_FILTER_TIME_SETTING);
                    break;
                case CitizenId.SettingDateTime:
                    parametersForWriteDataToRtdb = BoardInfoViewModal.GetRtdbData().Where(p => p.Name == ParameterNames.RTC_TIME);
                    break;
                case CitizenId.SettingAfterheat:
                    parametersForWriteDataToRtdb = Afterheat.GetRtdbData();
                    break;
                case CitizenId.SettingTcpIp:
                    parametersForWriteDataToRtdb = NetworkSettingsViewModel.GetRtdbData();
                    break;
                case CitizenId.SettingUnitType:
                    parametersForWriteDataToRtdb = BoardInfoViewModal.GetRtdbDataForUnitTypeTab();
                    break;
                case CitizenId.SettingUnitSettings:
                    // Unit settings write the MODE parameter from the board data followed by the
                    // bypass data, copied into one list right away.
                    var tmp = new List<ParameterRawData>(BoardInfoViewModal.GetRtdbData().Where(p => p.Name == ParameterNames.MODE));
                    tmp.AddRange(Bypass.GetRtdbData());
                    parametersForWriteDataToRtdb = tmp;
                    break;
                case CitizenId.SettingHouse:
                    parametersForWriteDataToRtdb = House.GetRtdbData();
                    break;
                case CitizenId.SettingBypass:
                    parametersForWriteDataToRtdb = Bypass.GetRtdbData();
                    break;
                case CitizenId.SettingAutoSetpointDemand:
                    parametersForWriteDataToRtdb = AutoSetpoint.GetRtdbData();
                    break;
                case CitizenId.SettingExternalOverride:
                    parametersForWriteDataToRtdb = ExternalOverride.GetRtdbData();
                    break;
                case CitizenId.SettingFanSteps:
                    parametersForWriteDataToRtdb = House.GetRtdbData();
                    break;
                case CitizenId.SettingDefrost:
                    parametersForWriteDataToRtdb = Defrost.GetRtdbData();
                    break;
                case CitizenId.SettingNightMode:
                    parametersForWriteDataToRtdb = NightMode.GetRtdbData();
                    break;
                case CitizenId.SettingFireDumper:
                    parametersForWriteDataToRtdb = FireDumper.GetRtdbData();
                    break;
                case CitizenId.SettingComfortTemperature:
                    parametersForWriteDataToRtdb = ComfortTemperature.GetRtdbData();
                    break;
            }
            if (parametersForWriteDataToRtdb != null)
                OnSaveRequest(parametersForWriteDataToRtdb);

            OnLoad();
        }

        public IBoardInfoViewModal BoardInfoViewModal
        {
            get { return boardInfoViewModal; }
        }

        public NetworkSettingsViewModel NetworkSettingsViewModel
        {
            get { return networkSettingsViewModel; }
        }

        public WeekProgramEditorViewModel WeekProgramEditorViewModel
        {
            get { return weekProgramEditorViewModel; }
        }

        public void WeekProgramEditorSet4Hours()
        {
        }

        /// <summary>
        /// Returns the collection itself, so the firmware handler's removals reach bindings through
        /// it and through the SettingParts notification.
        /// </summary>
        public IEnumerable<SettingPartViewModel> SettingParts
        {
            get { return settingParts; }
        }

        public SettingPartViewModel CurrentSettingPart
        {
            get { return currentSettingPart; }
            // Has no equality check: assigning the same group again still raises PartChanged, the
            // property notification and a command requery, in that order, so Reset and Save
            // re-evaluate against the new group.
            set
            {
                currentSettingPart = value;
                OnPartChanged(currentSettingPart);
                RaisePropertyChanged("CurrentSettingPart");
                CommandManager.InvalidateRequerySuggested();
            }
        }

        /// <summary>
        /// Announces the current selection again without changing it; unlike the setter it does not
        /// requery command states.
        /// </summary>
        public void CurrentPart()
        {
            OnPartChanged(currentSettingPart);
            RaisePropertyChanged("CurrentSettingPart");
        }
        public NightModeViewModal NightMode { get { return nightModeViewModal; } }

        public AfterheatSettingsViewModel Afterheat
        {
            get { return afterheatViewModel; }
        }

        public FireDumperViewModel FireDumper
        {
            get { return fireDumperViewModel; }
        }

        public HouseSettingsViewModel House
        {
            get { return houseViewModel; }
        }

        public ExternalOverrideSettingsViewModel ExternalOverride
        {
            get { return extOverViewModel; }
        }

        public ComfortTemperatureViewModel ComfortTemperature
        {
            get { return comforttemperatureViewModel; }
        }

        /// <summary>
        /// Both hour flags pass through to the week program editor, which keeps the actual state.
        /// </summary>
        public bool Is04Hours
        {
            get { return weekProgramEditorViewModel.Is04Hours; }
        }

        public bool Is44Hours
        {
            get { return weekProgramEditorViewModel.Is44Hours; }
        }

        public BypassSettingsViewModel Bypass
        {
            get { return bypassViewModel; }
        }

        public AutoSetpointSettingsViewModel AutoSetpoint
        {
            get { return autoSetpointViewModel; }
        }

        public DefrostSettingsViewModel Defrost
        {
            get { return defrostViewModel; }
        }

        public ICommand SaveSettingsCommand { get { return saveCmd; } }

        public ICommand LoadSettingsCommand { get { return loadCmd; } }

        public ICommand ResetSettingsCommand { get { return resetCmd; } }

        public event Action<IEnumerable<ParameterRawData>> SaveRequest;

        public event Action SaveWp11Request;

        public event Action LoadWp11Request;

        void OnSaveRequest(IEnumerable<ParameterRawData> prmRawData)
        {
            var handler = SaveRequest;
            if (handler != null) handler.Invoke(prmRawData);
        }

        public event Action<SettingPartViewModel> PartChanged;

        public event Action<IEnumerable<ParameterNames>> LoadRequest;

        private void RaiseLoadRequest(IEnumerable<ParameterNames> parameterNamesForReadDataFromRtdb)
        {
            var handler = LoadRequest;
            if (handler != null) handler(parameterNamesForReadDataFromRtdb);
        }

        void OnPartChanged(SettingPartViewModel partVM)
        {
            var handler = PartChanged;
            if (handler != null) handler.Invoke(partVM);
        }

        public IEnumerable<IInformedObject> InformedObjects { get { return io; } }

        #region Import Export

        /// <summary>
        /// The citizen whose arrest or release switches import and export off or on.
        /// </summary>
        private readonly ImportExportFunctionCitizen importExportFunction;
        /// <summary>
        /// Supplies the writable-parameter filter and the generation id used in exported files.
        /// </summary>
        private readonly RtdbConstStorage rtdbConfig;
        /// <summary>
        /// Supplies the live buffer for export and the version data read during import.
        /// </summary>
        private readonly RealTimeDataBase rtdb;

        public ICommand ImportSettingsCommand { get { return importCmd; } }

        public ICommand ExportSettingsCommand { get { return exportCmd; } }

        /// <summary>
        /// Written only through its private setter by the nested citizen; the change is announced
        /// so bound controls can enable or disable import and export.
        /// </summary>
        public bool IsImportExportEnable
        {
            get { return isImportExportEnable; }
            private set
            {
                isImportExportEnable = value;
                RaisePropertyChanged("IsImportExportEnable");
            }
        }

        void OnExport()
        {
            ExportInstaller();
        }

        void OnImport()
        {
            // Passing false makes the imported list go to WriteRequest as well as being returned.
            ImportInstaller(false);
        }

        

        
        readonly ICommand resetCmd;
        readonly ICommand importCmd;
        readonly ICommand exportCmd;
        bool isImportExportEnable;

        /// <summary>
        /// Registers itself with the resolved IPoliceman as soon as it is built. Arrest sets the
        /// outer view model's IsImportExportEnable to false and Release sets it to true; IsFree
        /// reads that flag back, so the state lives in the outer view model and this object holds
        /// none of its own.
        /// </summary>
        private sealed class ImportExportFunctionCitizen : ICitizen
        {
            private readonly SettingsViewModel target;

            internal ImportExportFunctionCitizen(SettingsViewModel target)
            {
                this.target = target;
                InstanceManager.Container.Resolve<IPoliceman>().Register(this);
            }

            public void Arrest()
            {
                IsFree = false;
            }

            public void Release()
            {
                IsFree = true;
            }

            public bool IsFree
            {
                get { return target.IsImportExportEnable; }
                private set { target.IsImportExportEnable = value; }
            }

            /// <summary>
            /// Identifies this citizen to the policeman as the import and export function.
            /// </summary>
            public CitizenId Id { get { return CitizenId.SettingImportExport; } }
        }

        /// <summary>
        /// DORNEZO: Export RTDB for Cloning
        /// Экспорт 40H области Rtdb, определяющий идентификатор платы. 
        /// Используется при клонировании УВК для прошивки различных ревизий.   
        /// </summary>
        private void ExportInstaller()
        {
            // Stays null when the embedded resource cannot be opened, in which case no dialog is
            // shown and nothing is exported.
            ParameterRawData[] list = null;
            var resInfo = Application.GetResourceStream(new Uri("pack://application:,,,/EvdaNo;component/Resource/rtdb/RTDBInstaller.xml", UriKind.Absolute));
            if (resInfo != null)
            {
                // XDocument.Load reads all of the content, so closing the reader right after
                // loading does not affect the document.
                var strmReader = new StreamReader(resInfo.Stream);
                XDocument defautXmlDocument = XDocument.Load(strmReader);
                strmReader.Close();

                XmlRtdbHandler xmlFacility = new Utils.XmlRtdbHandler();
                RtbdXmlImportResult xmlResult = xmlFacility.Import(defautXmlDocument);
                // Only the parameters that the embedded XML lists and that rtdbConfig marks as
                // writable are passed on to the exported file.
                list = xmlFacility.OnlyWritable(xmlResult, rtdbConfig);
            }
            if (list != null)
            {
                // The suggested file name is the resource title, an underscore, the current board
                // name and ".xml".
                var saveFileDlg = new SaveFileDialog
                {
                    DefaultExt = ".xml",
                    Filter = Resources.Database_RtdbDataFileFilter,
                    Title = Resources.Setting_Installer_Export_file_title, 
                    InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop),
                    FileName = Resources.Setting_Installer_RtdbDataDialogTitle + "_" + BoardInfoViewModal.CurrentBoard.BoardName + ".xml",
                    AddExtension = true
                };

                // ShowDialog returns a nullable bool, so comparing with true treats both cancel
                // and null as no save.
                if (saveFileDlg.ShowDialog() == true)
                    SaveRtdbForInstaller(saveFileDlg.FileName, list );
            }
        }

        /// <summary>
        /// Lets the user choose an XML file, keeps only the writable parameters, and rejects the
        /// file when its ID parameter names a different unit than the current one. It returns the
        /// list, and raises WriteRequest first unless withoutupdate is true. It returns null on
        /// cancel, on a unit mismatch, or after any failure while loading or checking, which is
        /// logged and shown to the user.
        /// </summary>
        private ParameterRawData[] ImportInstaller(bool withoutupdate)    // withoutupdate - загрузить не записывая в память
        {
            var title = Resources.Setting_Installer_ImportRtdbDataDialogTitle;
            if (withoutupdate)
            { title = Resources.Settings_ImportDataRtdbIdInstallerWarningMessage; }

            var openFileDlg = new OpenFileDialog
            {
                DefaultExt = ".xml",
                Filter = Resources.Database_RtdbDataFileFilter,
                Title = title, 
                InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop),
                FileName = Resources.Setting_Installer_RtdbDataDialogTitle + ".xml"
            };

            if (openFileDlg.ShowDialog() == true)
            {
                XmlRtdbHandler xmlFacility = new Utils.XmlRtdbHandler();

                try
                {
                    XDocument xmlDocument = XDocument.Load(openFileDlg.FileName);
                    RtbdXmlImportResult xmlResult = xmlFacility.Import(xmlDocument);

                    var versdata = rtdb.RTDBgenerateVers.Data;
                    ParameterRawData[] list = xmlFacility.OnlyWritable(xmlResult, rtdbConfig);

                    // Проверяем если значение EEPROM ID существует и не равно EEPROM ID платы,
                    // то не позволяем делать запись и выдаем сообщение о несоответствии ID платы  !!!

                    int index = GetIndex(list, ParameterNames.ID);
                    // A file without an ID parameter skips the unit check and is accepted.
                    if (index != -1)
                     {
                        // Shifting right by 24 and casting to byte keeps bits 24 to 31 of the raw
                        // value; for example, a raw value of 0x07001234 gives unit 7, which is
                        // then compared with CurrentUnit.
                        var identifInstaller = (byte)(list[index].Data.RawValue >> 24);
                        if (identifInstaller != systemSettings.CurrentUnit)
                        {
                            // The message shows the current unit's name first and the file's unit
                            // name second.
                            string NameInstaller = systemSettings.GetUnitSettings(systemSettings.CurrentUnit).UnitName;
                            string NameUnitOldConf = systemSettings.GetUnitSettings(identifInstaller).UnitName;

                            CustomMessageBox.Show(
                            string.Format(Resources.Settings_ImportDataRtdbIdInstallerWarningMessage, NameInstaller, NameUnitOldConf),
                            Resources.Database_ImportDataRtdbIdWarningMessagTitle,
                            MessageBoxButton.OK,
                            MessageBoxImage.Error);
                            // Returns before any write, so a mismatched file changes nothing.
                            return null;
                        }
                    }

                    // The write request carries the filtered list, not the whole file.
                    if (!withoutupdate)
                         RaiseWriteRequest(list);

                    return list;
                }
                catch (Exception ex)
                {
                    var message = Resources.Database_ImportErrorMessage + ex.Message;
                    LogManager.GetCurrentClassLogger().Error(message, ex);

                    CustomMessageBox.Show(
                        message,
                        Resources.Database_ImportErrorMessageTitle,
                        MessageBoxButton.OK,
                        MessageBoxImage.Error);
                }
            }
            return null;
        }

        /// <summary>
        /// Gives the position of the first entry with the given name, or -1. Any exception, such as
        /// the one ToList throws on a null list, is swallowed, and -1 is returned.
        /// </summary>
        private int GetIndex(ParameterRawData[] list, ParameterNames name)
        {
            int ind = -1;
            try
            { ind = list.ToList().FindIndex(x => x.Name == name); }
            catch { }
            return ind;
        }

        void SaveRtdbForInstaller(string fileName, ParameterRawData[] paramistaller)
        {
            XmlRtdbHandler xmlFacility = new XmlRtdbHandler();
            // The document is built from the generation id, the current buffer and the chosen
            // parameters; only the save step below runs inside the try, so a failure while
            // building the document is not caught here.
            var xmlDocument = xmlFacility.ExportforInstaller(rtdbConfig.DbGenerationId, rtdb.GetBuffer(), paramistaller);
            try
            {
                xmlDocument.Save(fileName);
            }
            catch (Exception ex)
            {
                // Save failures are logged with the exception and shown with the exception text
                // added to the export error message.
                var message = Resources.Database_ExportErrorMessage + ex.Message;
                LogManager.GetCurrentClassLogger().Error(message, ex);

                CustomMessageBox.Show(
                    message,
                    Resources.Database_ExportErrorMessageTitle,
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Carries the imported parameter array to whoever writes it to the device.
        /// </summary>
        public event Action<ParameterRawData[]> WriteRequest;

        private void RaiseWriteRequest(ParameterRawData[] prds)
        {
            var handler = WriteRequest;
            if (handler != null)
            {
                handler(prds);
            }
        }



        #endregion
    }



    
}
