/*
 * Backs the software upgrade tab. It shows the firmware, PC application and HAC1 versions, looks
 * in the user's application-data firmware folder for a newer .bin image, and records that image's
 * path. It also keeps a timestamped log of the update steps. ExportInstallerFull saves the current
 * values of the parameters listed in an embedded installer XML. ImportInstallerFull later writes
 * those values back, or SetDefault writes unit defaults instead; both writes go out only through
 * the WriteRequest event. A nested citizen registered with the policeman service turns the update
 * button on and off, and demo settings keep it off.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Resources;
using System.Xml.Linq;
using System.Collections.Generic;
using System.Windows.Threading;
using System.Text.RegularExpressions;

using GalaSoft.MvvmLight.Command;

using Microsoft.Practices.Unity;

using Valbetra.Dornezo.Rtdb;
using Valbetra.Dornezo.Rtdb.Models;
using Valbetra.Dornezo.Core;

using Valbetra.Dornezo.Configurator.Utils;
using Valbetra.Dornezo.Configurator.Policy;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public class SoftwareUpgradeViewModel : CitizenViewModel , ISoftwareUpgradeViewModel
    {
        // current version
        private UInt32 uintfirmwareVersion;
        private string firmwareVersion;
        private string pcappVersion;
        private string hac1Version;
        private bool hac1ispresent;
        private string checkresult = "";
        /// <summary>
        /// Path of the newest image found by CheckNewVersion; a later check that finds nothing
        /// leaves the old path in place.
        /// </summary>
        private string FWfilepath;
        private bool newversionisavailable;
        // get update button
        private readonly ICommand checkupdateCmd;
        // isupdate button address
        private bool isUpdateEnabled;
        private bool isUpdate = true;
        //citizen - can change updatebutton state
        private readonly SoftwareFunctionCitizen softwareFunctionCitizen;
        private readonly RtdbConstStorage rtdbConfig;
        private readonly ISystemSettings systemSettings;
        private readonly IGeneralInformationViewModel generalInformationViewModel;
        private readonly RealTimeDataBase rtdb;
        // rtbd paramerr
        private ParameterRawData[] paramistaller;
        /// <summary>
        /// Snapshot of current RTDB values that ExportInstallerFull builds and ImportInstallerFull
        /// sends; it stays null until an export loads a parameter list.
        /// </summary>
        private List<ParameterRawData> paramistallerfull;
        /// <summary>
        /// Lines are added in place by AddRecord, so the list reference itself rarely changes.
        /// </summary>
        private List<string> updateLog = new List<string>();
        private string updatestatus = "";
        private string pathtodisk = "";
        /// <summary>
        /// Must be set, through SetDispatcher or directly, before UpdateChanging is called.
        /// </summary>
        public Dispatcher Dispatcher { get; set; }
        public event Action<Boolean> UpdateChanged;
        public SoftwareUpgradeViewModel()
            : base(CitizenId.TabSoftware)
        {
            //Инициализация действий
            this.pcappVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
            this.checkupdateCmd = new RelayCommand(this.OnCheckUpdateCommand);// каждое нажатие Check Updates
            // Building the citizen registers it with the policeman at once, so button control
            // starts during construction.
            this.softwareFunctionCitizen = new SoftwareFunctionCitizen(this);// контроллер состояния кнопки обновление
            // The container must already hold these services, or construction fails.
            this.rtdbConfig = InstanceManager.Container.Resolve<RtdbConstStorage>();
            this.rtdb = InstanceManager.Container.Resolve<RealTimeDataBase>();
            this.systemSettings = InstanceManager.Container.Resolve<ISystemSettings>();
            this.generalInformationViewModel = InstanceManager.Container.Resolve<IGeneralInformationViewModel>();
        }
        public void SetDispatcher(Dispatcher dispatcher)
        {
            this.Dispatcher = dispatcher;
        }
        public ICommand CheckUpdateCommand
        {
            get { return this.checkupdateCmd; }// get CheckUpdateCommand
        }
        private void OnCheckUpdateCommand()
        {
            // An explicit check uses the stored unit version and leaves the resulting message
            // visible.
            this.CheckNewVersion(this.UintFirmwareVersion);
        }
        #region Bindable properties

        public UInt32 UintFirmwareVersion    // version current
        {
            get { return this.uintfirmwareVersion; }// get current version
            set
            {
                // Equal values are ignored, which also avoids rescanning the firmware folder.
                if (this.uintfirmwareVersion != value)
                {
                    this.uintfirmwareVersion = value;
                    this.RaisePropertyChanged("UintFirmwareVersion");
                    // Assigning a new unit version triggers a folder scan. If no newer image is
                    // found, the failure text is cleared again, so that message appears only after
                    // the Check Updates command.
                    if (!CheckNewVersion(this.uintfirmwareVersion))
                        this.CheckResult = "";
                }
            }
        }

        public string FirmwareVersion
        {
            get { return this.firmwareVersion; }
            set
            {
                this.firmwareVersion = value;
                this.RaisePropertyChanged("FirmwareVersion");
            }
        }
        public string FWFilePath
        {
            get { return this.FWfilepath; }
            set
            {
                this.FWfilepath = value;
                this.RaisePropertyChanged("FWFilePath");
            }
        }
        public string CheckResult
        {
            get { return this.checkresult; }
            set
            {
                this.checkresult = value;
                this.RaisePropertyChanged("CheckResult");
            }
        }
        public void UpdateChanging(bool value)   // пришло  значение из меню миры и будет на кноке
        {
            // The handler is captured with the value so that it can run later on the dispatcher
            // thread.
            Action handler = () => UpdateChanged(value);
            // This is queued at DataBind priority and does not run synchronously.
            Dispatcher.BeginInvoke(handler, DispatcherPriority.DataBind);
        }
        public string PCAppVersion
        {
            get { return this.pcappVersion; }
            set
            {
                this.pcappVersion = value;
                this.RaisePropertyChanged("PCAppVersion");
            }
        }
        public string HAC1Version
        {
            get { return this.hac1Version; }
            set
            {
                this.hac1Version = value;
                this.RaisePropertyChanged("HAC1Version");
            }
        }
        public bool HAC1IsPresent
        {
            get { return this.hac1ispresent; }
            set
            {
                this.hac1ispresent = value;
                this.RaisePropertyChanged("HAC1IsPresent");
            }
        }
        public bool NewVersionIsAvailable
        {
            get { return this.newversionisavailable; }
            set
            {
                this.newversionisavailable = value;
                this.RaisePropertyChanged("NewVersionIsAvailable");
            }
        }
        public Boolean IsUpdateEnabled
        {
            get
            {
                // Demo settings force false whatever was stored, and the citizen's IsFree reads
                // through this getter too.
                if (this.systemSettings.IsDemoSettings)
                    return false;
                return this.isUpdateEnabled;
            }
            set
            {
                this.isUpdateEnabled = value;
                this.RaisePropertyChanged("IsUpdateEnabled");
            }
        }
        public Boolean IsUpdate
        {
            get { return this.isUpdate; }
            set
            {
                this.isUpdate = value;
                this.RaisePropertyChanged("IsUpdate");  // выбор режима запись из фаил
            }
        }
        public Boolean CheckNewVersion(UInt32 CurrentFWversion)
        {
            bool newvesion = false;
            // A marker string is searched inside each image to find its version.
            var regex = "VALBETRA DORNEZO MPCB FW v\\d{1}.\\d{2}";
            string filepath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Zalbelix\\Firmwares";
            string versionatfile = "";
            // Starting at zero means any parsed version above zero becomes the first candidate.
            UInt32 maximumfilebinversion = 0;
            if (Directory.Exists(filepath))
            {
                // ищем файлы с bin в папке где сами обновления
                string[] fileEntries = Directory.GetFiles(filepath, "*.bin");
                if (fileEntries != null && fileEntries.Length != 0)
                {
                    foreach (string fileName in fileEntries)
                    {
                        try
                        {
                            // Each .bin file is read whole as text so the regex can scan it for
                            // the marker.
                            var filetext = File.ReadAllText(fileName);
                            // в этом файле есть строка с номером нужной версии
                            Regex parseVersion = new Regex(regex, RegexOptions.IgnoreCase | RegexOptions.Compiled);
                            MatchCollection matches = parseVersion.Matches(filetext);
                            // A file counts only with exactly one marker; files with none or
                            // several are ignored.
                            if (matches.Count == 1)
                            {
                                foreach (Match m in matches)
                                {
                                    // Drops the first 17 characters of the match, removes the dots
                                    // and parses the rest as hexadecimal. A remainder of 123 gives
                                    // 0x123, which is 291. Text that is not hexadecimal throws,
                                    // and the catch below skips the file.
                                    var versionatthisfile = m.Value.ToString().Substring(17);
                                    var versionatfilenumber = UInt32.Parse(versionatthisfile.Replace(".", ""), System.Globalization.NumberStyles.HexNumber);
                                    // The test is strict, so among equal versions the displayed
                                    // version text comes from the first file.
                                    if (versionatfilenumber > maximumfilebinversion)
                                    {
                                        maximumfilebinversion = versionatfilenumber;
                                        versionatfile = versionatthisfile;
                                    }
                                    // The highest version seen so far is compared against the unit's
                                    // version, and only the file that holds it is taken.
                                    if (maximumfilebinversion > CurrentFWversion && versionatfilenumber == maximumfilebinversion)
                                    {
                                        // A later file with the same highest version overwrites
                                        // the path, so the path comes from the last such file
                                        // while the text comes from the first.
                                        newvesion = true;
                                        this.FWFilePath = fileName;
                                    }
                                }
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                // If the folder is missing, this block never runs: the result text and flag keep
                // their old values and false is returned.
                if (!newvesion)
                {
                    this.CheckResult = Properties.Resources.Software_Update_Tab_tbCheckResultFail;
                    this.NewVersionIsAvailable = false;
                }
                else
                {
                    this.CheckResult = String.Format(Properties.Resources.Software_Update_Tab_tbCheckResultOk, versionatfile);
                    this.NewVersionIsAvailable = true;
                }
            }
            return newvesion;
        }

        public void ExportInstallerFull()
        {
            this.AddRecord(Properties.Resources.UpdateFW_Step_SavingRTDB);
            // The installer parameter list ships as an embedded XML resource inside the
            // application.
            StreamResourceInfo streamInfo = Application.GetResourceStream(new Uri("pack://application:,,,/EvdaNo;component/Resource/rtdb/RTDBInstallerFull.xml", UriKind.Absolute));
            if (streamInfo != null)
            {
                StreamReader reader = new StreamReader(streamInfo.Stream);
                XDocument xEngDoc = XDocument.Load(reader);
                // The whole document is loaded before the reader is closed, so nothing reads the
                // stream after this line.
                reader.Close();
                XmlRtdbHandler xmlImport = new XmlRtdbHandler();
                RtbdXmlImportResult result = xmlImport.Import(xEngDoc);// структура в стуктуру из фаила
                // Takes the live parameter values the snapshot is built from.
                IEnumerable<IRtdbRow> rtdbEntries = this.rtdb.GetBuffer();
                //Только для записи
                this.paramistaller = xmlImport.OnlyWritable(result, this.rtdbConfig);// только которые для записи из общего списка params
                // If filtering yields null, the previous snapshot, possibly null, is left
                // untouched.
                if (this.paramistaller != null)
                {
                    this.paramistallerfull = new List<ParameterRawData>();
                    foreach (IRtdbRow row in rtdbEntries)
                    {
                        // Keeps rows whose access is Readable and whose name is in the writable
                        // list. Each row searches the list linearly.
                        if (row.Config.Access == ParameterAccess.Readable && this.paramistaller.ToList().FindIndex(x => x.Name == row.Name) != -1)// если параметр есть в списке загруженных конфигов
                        {
                            // Stores the value in raw form paired with its name, so it can be
                            // written back later.
                            this.paramistallerfull.Add( new ParameterRawData(row.Name, RtdbDataConverter.ToRaw(row))); // в класс класт пары параметр значение данные типом строки!!!!!
                        }
                    }
                }
            }

            // The saved step is logged even when the resource or the parameter list was missing.
            this.AddRecord(Properties.Resources.UpdateFW_Step_SavedRTDB);
        }
        public List<string> UpdateLog
        {
            get { return this.updateLog;}
            set
            {
                this.updateLog = value; 
                this.RaisePropertyChanged("UpdateLog");
            }
        }
        public string UpdateStatus
        {
            get { return this.updatestatus; }
            set
            {
                this.updatestatus = value;
                this.RaisePropertyChanged("UpdateStatus");
            }
        }
        public void AddRecord(string text)
        {
            // The newest step text also becomes the one-line status.
            this.UpdateStatus = text;
            // Each entry is prefixed with a millisecond time, for example "14:03:07.250 text".
            this.updateLog.Add(DateTime.Now.ToString("HH:mm:ss.fff") + " " + text);
            // The list was changed in place, so its setter never ran; the change is raised here to
            // make the view refresh.
            this.RaisePropertyChanged("UpdateLog");//в Viem
        }
        public bool IsConnected
        {
            get
            {
                // Connection state comes from the general information view model, not from this
                // one.
                return generalInformationViewModel.IsConnected;
            }
        }
        public void ImportInstallerFull()
        {
            // ExportInstallerFull must have built the snapshot first; otherwise ToArray is called
            // on null and throws.
            this.RaiseWriteRequest(this.paramistallerfull.ToArray());
            this.AddRecord(Properties.Resources.UpdateFW_Step_UploadRDTB);
        }
        public void SetDefault()
        {
            // The current unit's full name selects its default settings name, whose raw parameters
            // are then loaded and sent.
            string nameDefSettings = this.systemSettings.OpenUnitDefaultSettings(this.systemSettings.GetUnitSettings(systemSettings.CurrentUnit).FullUnitName);
            ParameterRawData[] prds = this.systemSettings.GetParameterRawData(nameDefSettings);
            this.RaiseWriteRequest(prds);
            this.AddRecord(Properties.Resources.UpdateFW_Step_SetDef);

        }
        public string PathToDisk
        {
            get
            { return this.pathtodisk; }
            set
            {
                this.pathtodisk = value;
                this.RaisePropertyChanged("PathToDisk");
            }
        }

        // контроллер имени обновления
        private sealed class SoftwareFunctionCitizen : ICitizen
        {
            /// <summary>
            /// The view model whose button state this citizen reads and writes.
            /// </summary>
            private readonly SoftwareUpgradeViewModel target;

            internal SoftwareFunctionCitizen(SoftwareUpgradeViewModel target)//конструктор контроллера
            {
                this.target = target;
                // Registration in the constructor puts the citizen under the policeman's control
                // as soon as it exists.
                InstanceManager.Container.Resolve<IPoliceman>().Register(this);
            }

            public void Arrest()
            {
                // An arrest disables the update button through the target's IsUpdateEnabled
                // setter.
                this.IsFree = false;
            }

            public void Release()
            {
                // A release re-enables it, but IsFree still reads false under demo settings.
                this.IsFree = true;
            }

            public bool IsFree
            {
                // There is no separate field: freedom is the target's button state.
                get { return this.target.IsUpdateEnabled; }
                private set
                {
                    this.target.IsUpdateEnabled = value;
                }
            }

            public CitizenId Id
            {
                // This id is separate from the view model's own TabSoftware id given to the base
                // class.
                get { return CitizenId.SoftwareUpdateFunction; }
            }
        }
        #endregion
        //запускаем все
        public event Action<ParameterRawData[]> WriteRequest;
        private void RaiseWriteRequest(ParameterRawData[] prds)
        {
            // The delegate is copied first so that an unsubscribe between the null check and the
            // call cannot leave a null handler.
            var hndlr = WriteRequest;
            if (hndlr != null)
            {
                // With no subscriber, write requests are silently dropped.
                hndlr(prds);
            }
        }
    }
}
