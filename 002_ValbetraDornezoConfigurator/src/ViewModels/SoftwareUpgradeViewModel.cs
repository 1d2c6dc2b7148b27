/*
 * Drives the firmware upgrade tab: it finds the newest firmware image in the user's Firmwares
 * folder, captures and restores installer parameters around an update, and pushes unit defaults to
 * the device. Parameter data leaves only through the WriteRequest event, and reads are requested
 * through ReadRequest, so the actual transfer is done by whatever subscribes.
 * ExportInstallerFull(false) captures writable installer parameters from the real-time database
 * into paramistallerfull. ImportInstallerFull and SetDefault later write that capture back, and
 * CompareValuew checks it against a second capture taken with ExportInstallerFull(true). A nested
 * citizen registered with the policeman ties the tab's update-enabled state to arrest and release.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Input;
using System.Windows.Threading;
using System.Xml.Linq;
using Valbetra.Dornezo.Configurator.Models;
using Valbetra.Dornezo.Configurator.Policy;
using Valbetra.Dornezo.Configurator.Utils;
using Valbetra.Dornezo.Core;
using Valbetra.Dornezo.Rtdb;
using Valbetra.Dornezo.Rtdb.Models;
using GalaSoft.MvvmLight.CommandWpf;
using Unity;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public class SoftwareUpgradeViewModel : CitizenViewModel, ISoftwareUpgradeViewModel
    {
        #region Fields

        private readonly SoftwareFunctionCitizen softwareFunctionCitizen;
        private readonly RealTimeDataBase rtdb;
        private readonly RtdbConstStorage rtdbConfig;
        private readonly ISystemSettings systemSettings;
        private readonly IGeneralInformationViewModel generalInformationViewModel;
        private bool isUpdate = true;
        private bool isUpdateEnabled;
        private bool newversionisavailable;
        public readonly IBoardInfoViewModal boardInfoViewModal;
        private bool showsteps;
        private List<string> updateLog = new List<string>();
        private string checkresult = "";
        /// <summary>
        /// Capture filled by ExportInstallerFull(false); it stays null until that call, so
        /// ImportInstallerFull and SetDefault need it to have run first.
        /// </summary>
        private List<ParameterRawData> paramistallerfull;
        /// <summary>
        /// Capture filled by ExportInstallerFull(true) and compared against paramistallerfull by
        /// CompareValuew.
        /// </summary>
        private List<ParameterRawData> paramistallerfullCheck;
        private string pathtodisk = "";

        /// <summary>
        /// Writable installer parameters read from the embedded XML; used only to choose which
        /// database rows are captured.
        /// </summary>
        private ParameterRawData[] paramistaller;
        private string firmwareVersion;
        private string FWfilepath;
        private string hac1Version;
        private bool hac1ispresent;
        private uint uintfirmwareVersion;
        private string pcappVersion;
        private string updatestatus = "";

        /// <summary>
        /// The nested citizen is built first, and its constructor registers it with the policeman
        /// before the other services are resolved from the container.
        /// </summary>
        public SoftwareUpgradeViewModel()
            : base(CitizenId.TabSoftware)
        {
            pcappVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            CheckUpdateCommand = new RelayCommand(OnCheckUpdateCommand);
            softwareFunctionCitizen = new SoftwareFunctionCitizen(this);
            rtdbConfig = InstanceManager.Container.Resolve<RtdbConstStorage>();
            rtdb = InstanceManager.Container.Resolve<RealTimeDataBase>();
            systemSettings = InstanceManager.Container.Resolve<ISystemSettings>();
            generalInformationViewModel = InstanceManager.Container.Resolve<IGeneralInformationViewModel>();
            boardInfoViewModal = InstanceManager.Container.Resolve<IBoardInfoViewModal>();
        }

        public bool IsConnected
        {
            get { return generalInformationViewModel.IsConnected; }
        }

        #endregion Fields

        #region Properties

        public bool IsUpdate
        {
            get { return isUpdate; }

            set
            {
                isUpdate = value;
                RaisePropertyChanged("IsUpdate");
            }
        }

        public bool IsUpdateEnabled
        {
            // Demo settings force false whatever was stored, so the UI and the policy citizen,
            // whose IsFree reads this getter, both see updates as disabled in demo mode.
            get { return systemSettings.IsDemoSettings ? false : isUpdateEnabled; }

            set
            {
                isUpdateEnabled = value;
                RaisePropertyChanged("IsUpdateEnabled");
            }
        }

        public bool NewVersionIsAvailable
        {
            get { return newversionisavailable; }

            set
            {
                newversionisavailable = value;
                RaisePropertyChanged("NewVersionIsAvailable");
            }
        }

        public bool ShowSteps
        {
            get { return showsteps; }

            set
            {
                showsteps = value;
                RaisePropertyChanged("ShowSteps");
            }
        }

        public ICommand CheckUpdateCommand { get; }

        public List<string> UpdateLog
        {
            get { return updateLog; }

            set
            {
                updateLog = value;
                RaisePropertyChanged("UpdateLog");
            }
        }

        public string CheckResult
        {
            get { return checkresult; }

            set
            {
                checkresult = value;
                RaisePropertyChanged("CheckResult");
            }
        }

        public string FWFilePath
        {
            get { return FWfilepath; }

            set
            {
                FWfilepath = value;
                RaisePropertyChanged("FWFilePath");
            }
        }

        public string PathToDisk
        {
            get { return pathtodisk; }

            set
            {
                pathtodisk = value;
                RaisePropertyChanged("PathToDisk");
            }
        }

        public string UpdateStatus
        {
            get { return updatestatus; }

            set
            {
                updatestatus = value;
                RaisePropertyChanged("UpdateStatus");
            }
        }

        public Dispatcher Dispatcher { get; set; }

        public event Action<bool> UpdateChanged;

        public SystemIdRtdbDataHandler SystemID { get; set; }

        public uint UintFirmwareVersion
        {
            get { return uintfirmwareVersion; }

            set
            {
                // Only a changed value triggers a rescan; if no newer image is found the result
                // text is cleared, which overwrites the failure message CheckNewVersion has just
                // set.
                if (uintfirmwareVersion != value)
                {
                    uintfirmwareVersion = value;
                    RaisePropertyChanged("UintFirmwareVersion");
                    if (!CheckNewVersion(uintfirmwareVersion))
                        CheckResult = "";
                }
            }
        }

        public string FirmwareVersion
        {
            get { return firmwareVersion; }

            set
            {
                firmwareVersion = value;
                RaisePropertyChanged("FirmwareVersion");
            }
        }

        public string PCAppVersion
        {
            get { return pcappVersion; }

            set
            {
                pcappVersion = value;
                RaisePropertyChanged("PCAppVersion");
            }
        }

        public string HAC1Version
        {
            get { return hac1Version; }

            set
            {
                hac1Version = value;
                RaisePropertyChanged("HAC1Version");
            }
        }

        public bool HAC1IsPresent
        {
            get { return hac1ispresent; }

            set
            {
                hac1ispresent = value;
                RaisePropertyChanged("HAC1IsPresent");
            }
        }

        #endregion Properties

        public event Action<ParameterRawData[]> WriteRequest;

        public event Action ReadRequest;

        /// <summary>
        /// The list is mutated in place, so the UpdateLog setter never runs and the change
        /// notification is raised by hand; each entry is prefixed with local time as
        /// hours:minutes:seconds.milliseconds.
        /// </summary>
        public void AddRecord(string text)
        {
            UpdateStatus = text;
            updateLog.Add(DateTime.Now.ToString("HH:mm:ss.fff") + " " + text);
            RaisePropertyChanged("UpdateLog");
        }

        /// <summary>
        /// Scans every .bin file in the application-data Firmwares folder for exactly one version
        /// banner and returns true when the highest version found exceeds CurrentFWversion, storing
        /// that file in FWFilePath. If the folder is missing it returns false without touching
        /// CheckResult or NewVersionIsAvailable.
        /// </summary>
        public bool CheckNewVersion(uint CurrentFWversion)
        {
            bool result = false;
            string ringsearchpatternString = "VALBETRA DORNEZO MPCB FW v\\d{1}.\\d{2}";
            string DirFW = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\" + App.UserFolder + @"\Firmwares";
            string ch1 = "";
            string newestVersion = "";
            uint fwversion = 0;
            if (Directory.Exists(DirFW))
            {
                string[] files = Directory.GetFiles(DirFW, @"*.bin");
                if ((files != null) && (files.Length != 0))
                {
                    foreach (string filePath in files)
                    {
                        // Any read or parse failure skips only this file.
                        try
                        {
                            string allText = File.ReadAllText(filePath);
                            Regex test = new Regex(ringsearchpatternString, RegexOptions.IgnoreCase | RegexOptions.Compiled);
                            MatchCollection matches = test.Matches(allText);

                            // Files with no banner, or with more than one, are ignored.
                            if (matches.Count == 1)
                            {
                                foreach (Match match in matches)
                                {
                                    // Index 26 is the length of the banner text before the digits,
                                    // leaving for example "1.05".
                                    ch1 = match.Value.Substring(26);
                                    string[] ch = ch1.Split('.');
                                    uint verMinor = uint.Parse(ch[1]);
                                    // The major digit gets two zeros appended and is read as hex,
                                    // then the decimal minor is added: "1.05" gives 0x100 + 5 =
                                    // 261 (0x105), so versions compare as one uint against the
                                    // device's value.
                                    uint ver = uint.Parse(ch[0] + "00", System.Globalization.NumberStyles.HexNumber) + verMinor;

                                    // fwversion tracks the highest version across files, so a
                                    // later file replaces FWFilePath only when it beats both the
                                    // earlier files and the current firmware.
                                    if (ver > fwversion)
                                    {
                                        fwversion = ver;

                                        if (fwversion > CurrentFWversion)
                                        {
                                            result = true;
                                            FWFilePath = filePath;
                                            newestVersion = ch1;
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }

                // Reached whenever the folder exists, even when it holds no .bin files, which then
                // reports the failure text.
                if (!result)
                {
                    CheckResult = Properties.Resources.Software_Update_Tab_tbCheckResultFail;
                    NewVersionIsAvailable = false;
                }
                else
                {
                    CheckResult = String.Format(Properties.Resources.Software_Update_Tab_tbCheckResultOk, newestVersion);
                    NewVersionIsAvailable = true;
                }
            }

            return result;
        }

        /// <summary>
        /// True when every captured entry has a check entry with the same name and raw value
        /// (compared with ==). Extra check entries are ignored, and an empty first capture is
        /// trivially true. A null list throws inside the query, and that yields false.
        /// </summary>
        public bool CompareValuew()
        {
            ParameterRawData[] STatparams;
            try
            {
                STatparams = paramistallerfull.Where((x) => paramistallerfullCheck.Any(y => (y.Name == x.Name) &&
                                                                                             (y.Data.RawValue == x.Data.RawValue)))
                                             .ToArray();
            }
            catch
            {
                return false;
            }

            if (paramistallerfull.Count == STatparams.Length)
                return true;
            return false;
        }

        /// <summary>
        /// With ischeck false it clears both captures, logs progress and fills paramistallerfull;
        /// with true it fills only paramistallerfullCheck and logs nothing. Either way it reads the
        /// installer list from the embedded RTDBInstallerFull.xml and copies the current raw value
        /// of each writable database row named there.
        /// </summary>
        public void ExportInstallerFull(Boolean ischeck)
        {
            if (!ischeck)
            {
                // Null-conditional because both lists are null before the first export.
                paramistallerfull?.Clear();
                paramistallerfullCheck?.Clear();
                AddRecord(Properties.ResourcesUniq.UpdateFW_Step_SavingRTDB);
            }

            var resourceInfo = System.Windows.Application.GetResourceStream(new Uri("pack"+"://application:,,,/" + App.AppName + ";component/" + "Resource/rtdb/RTDBInstallerFull.xml", UriKind.Absolute));
            // If the resource or the writable list is null, no list is rebuilt. A false call then
            // leaves the cleared (or still null) lists, and a true call leaves the previous check
            // capture.
            if (resourceInfo != null)
            {
                var reader = new StreamReader(resourceInfo.Stream);

                var doc = XDocument.Load(reader);
                reader.Close();

                var xmlHandler = new XmlRtdbHandler();
                var xmlImportResult = xmlHandler.Import(doc);

                var ramData = rtdb.GetBuffer();
                paramistaller = xmlHandler.OnlyWritable(xmlImportResult, rtdbConfig);

                if (paramistaller != null)
                {
                    if (!ischeck)
                        paramistallerfull = new List<ParameterRawData>();
                    else
                        paramistallerfullCheck = new List<ParameterRawData>();
                    // Only rows that are writable in their own config and also named in the XML
                    // list are captured, in buffer order.
                    foreach (var row in ramData)
                        if ((row.Config.Access == ParameterAccess.Writable) &&
                            paramistaller.ToList().FindIndex((x) => (x.Name == row.Name)) != -1)
                        {
                            if (!ischeck)
                                paramistallerfull.Add(new ParameterRawData(row.Name, row.ToRaw()));
                            else
                                paramistallerfullCheck.Add(new ParameterRawData(row.Name, row.ToRaw()));
                        }
                }
            }
            if (ischeck == false)
                AddRecord(Properties.Resources.UpdateFW_Step_SavedRTDB);
        }

        /// <summary>
        /// Writes the saved capture, then StatInstaller = 0x18, blocking the calling thread for 5 s
        /// after each write; it throws if ExportInstallerFull(false) has never produced a list.
        /// </summary>
        public void ImportInstallerFull()
        {
            RaiseWriteRequest(paramistallerfull.ToArray()); // параметры
            AddRecord(Properties.Resources.UpdateFW_Step_UploadRDTB);
            System.Threading.Thread.Sleep(5000);
            uint fgg = 0x18;
            ParameterRawData[] STatparams = new ParameterRawData[] { new ParameterRawData(ParameterNames.StatInstaller, fgg.ToRaw()) };
            RaiseWriteRequest(STatparams); // статус
            System.Threading.Thread.Sleep(5000);
        }

        public void OnCheckUpdateCommand()
        {
            CheckNewVersion(UintFirmwareVersion);
        }

        /// <summary>
        /// Calls the policeman with true and no citizen id, whereas SetBusy below passes false with
        /// this tab's id.
        /// </summary>
        public void ReleasyBusy()
        {
            var policeman = InstanceManager.Container.Resolve<IPoliceman>();
            policeman.SetBusy(true, null);
        }

        public void SetBusy()
        {
            var policeman = InstanceManager.Container.Resolve<IPoliceman>();
            policeman.SetBusy(false, CitizenId.TabSoftware);
        }

        /// <summary>
        /// Sends one write holding the current unit's default parameters, then the installer
        /// capture, then StatInstaller = 0x1D as the last entry; paramistallerfull must be
        /// non-null.
        /// </summary>
        public void SetDefault()
        {
            var unitSettings = systemSettings.GetUnitSettings(systemSettings.CurrentUnit);
            var unitName = unitSettings.FullUnitName;

            var defaultFiles = systemSettings.OpenUnitDefaultSettings(unitSettings);
            var parameterRawData = systemSettings.GetParameterRawData(defaultFiles);

            uint statinstaller = 0x1D;
            var newparams = parameterRawData.Concat(paramistallerfull.ToArray());

            ParameterRawData[] STatparams = new ParameterRawData[] { new ParameterRawData(ParameterNames.StatInstaller, statinstaller.ToRaw()) };
            var file = newparams.Concat(STatparams);
            RaiseWriteRequest(file.ToArray());
            AddRecord(Properties.Resources.UpdateFW_Step_SetDef);
        }

        public void SetDispatcher(Dispatcher dispatcher)
        {
            Dispatcher = dispatcher;
        }

        /// <summary>
        /// The event is queued on the stored dispatcher, so SetDispatcher must be called before any
        /// handler subscribes; ShowMessage is set at once, on the calling thread, to the opposite
        /// of value.
        /// </summary>
        public void UpdateChanging(bool value)
        {
            var handler = UpdateChanged;
            if (handler != null)
                Dispatcher.BeginInvoke(new Action(() => { handler(value); }));
            boardInfoViewModal.ShowMessage = !value;
        }

        /// <summary>
        /// Does nothing when no handler is attached.
        /// </summary>
        public void RaiseReadRequest()
        {
            if (ReadRequest != null)
            {
                ReadRequest();
            }
        }

        /// <summary>
        /// Like RaiseReadRequest, this drops the data silently when nobody subscribes.
        /// </summary>
        private void RaiseWriteRequest(ParameterRawData[] prds)
        {
            if (WriteRequest != null)
            {
                WriteRequest(prds);
            }
        }

        #region Policy

        /// <summary>
        /// Registers with the policeman as soon as it is built. Arrest and Release turn the tab's
        /// IsUpdateEnabled off and on, and IsFree reads it back, so in demo mode it reports not
        /// free even after Release.
        /// </summary>
        private sealed class SoftwareFunctionCitizen : ICitizen
        {
            private readonly SoftwareUpgradeViewModel target;

            internal SoftwareFunctionCitizen(SoftwareUpgradeViewModel target)
            {
                this.target = target;

                var policeman = InstanceManager.Container.Resolve<IPoliceman>();
                policeman.Register(this);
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
                get { return target.IsUpdateEnabled; }
                private set { target.IsUpdateEnabled = value; }
            }

            public bool IsBusy { get; set; }

            public CitizenId Id
            {
                get { return CitizenId.SoftwareUpdateFunction; }
            }
        };

        #endregion Policy
    }
}
