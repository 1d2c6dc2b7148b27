/*
 * Runs the startup screen and a background self-update. It lists the devices found by the injected
 * runner and lets the user switch the UI language. It checks the chosen device, asks for a
 * password and hands over to the configurator window through StartWork. The constructor starts
 * CheckUpdateNew on the thread pool, which reads a remote version list. It either downloads and
 * installs a newer tool, or fetches unit XML and firmware files into folders under GeneralPath.
 * The modules list, selectedRelease, rtdbInfo and RTDBNeedUpdate carry that update's state through
 * DownloadFiles and its fixed chain of follow-up steps, and every dialog raised from the
 * background goes through Application.Current.Dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Valbetra.Dornezo.Configurator.Models;
using Valbetra.Dornezo.Configurator.Policy;
using Valbetra.Dornezo.Configurator.Properties;
using Valbetra.Dornezo.Configurator.Utils;
using Valbetra.Dornezo.Configurator.View;
using Valbetra.Dornezo.Core;
using Valbetra.Dornezo.Rtdb;
using GalaSoft.MvvmLight.CommandWpf;
using Unity;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    [Localizable(true)]
    internal sealed class SplashViewModel : ViewModelLocal, ISplashViewModel
    {
        /// <summary>
        /// Source of device descriptors; FindDevice is called again on every rescan.
        /// </summary>
        private readonly IDeviceRunner _deviceRunner;
        /// <summary>
        /// Backing store for Descriptors; it is cleared and refilled in place, so the view keeps
        /// binding to the same instance.
        /// </summary>
        private readonly ObservableCollection<DeviceDescriptor> _descriptors;
        /// <summary>
        /// Index into _descriptors that BoardName and ShowUserValidation read directly.
        /// </summary>
        private int _selectedIndex;
        private readonly ISystemSettings _systemSettings;
        /// <summary>
        /// Customer IDs that are not offered a factory reset when they differ from the installed
        /// customer ID; read only in ShowUserValidation.
        /// </summary>
        private List<uint> _blockList = new List<uint>() { 2 };
        /// <summary>
        /// Stays null until a saved culture matches in InitLanguages; the SelectedLanguage setter
        /// treats null as a first assignment and does not prompt for a restart.
        /// </summary>
        private LanguageItem _selectedLanguage;

        //Autoupdate
        private int _progresValue;
        /// <summary>
        /// File name of the downloaded tool archive. DownloadPCTool sets it and
        /// wc_DownloadFileCompleted reads it to find the archive to extract.
        /// </summary>
        private string PCToolArchive = "";
        /// <summary>
        /// Files queued for a module update in CheckUpdateNew. Each entry's Status is written by
        /// the download handlers and by XML validation, then read by the delete, move and cleanup
        /// steps.
        /// </summary>
        private readonly List<ModuleUpdate> modules = new List<ModuleUpdate>();
        /// <summary>
        /// Release picked from the remote list; UpdateVersionRTDB copies its revision date into
        /// Version.json.
        /// </summary>
        private Release selectedRelease;
        /// <summary>
        /// Parsed remote version list; null when the request or the parsing failed.
        /// </summary>
        Updates updateResponse;
        /// <summary>
        /// Starts true. A failed download, validation or move sets it false, and UpdateVersionRTDB
        /// then keeps the old revision date while still re-listing the unit files.
        /// </summary>
        bool RTDBNeedUpdate = true;
        /// <summary>
        /// Per-user root under roaming AppData. Updates.json, the Log folder and the three folders
        /// named below all live under it.
        /// </summary>
        readonly string GeneralPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), App.UserFolder);
        const string DownloadFolder = "Downloads";
        const string FirmwaresFolder = "Firmwares";
        const string SystemSettingsFolder = "SystemSettings";
        /// <summary>
        /// Database info loaded in CheckUpdateNew, then rewritten by UpdateVersionRTDB and saved by
        /// SaveInfoRTDB. ClearUnits and GetInfoOfRTDB use locals of the same name instead.
        /// </summary>
        InfoRtdb rtdbInfo;
        /// <summary>
        /// Log file names that DeleteOldVersionLogFile keeps; a file is kept when its full path
        /// contains one of these strings.
        /// </summary>
        private readonly string[] _masksOfCurrentLogfiles = new string[]
        {
            "log_Errors.txt"
        };
        /// <summary>
        /// Backing fields for the bound update-progress properties further down.
        /// </summary>
        private string _status = "";
        private Visibility _showprogresValue = Visibility.Hidden;
        private Visibility _showupdate = Visibility.Hidden;

        /// <summary>
        /// CheckFolders must run before ClearUnits, because Directory.GetFiles on a missing
        /// SystemSettings folder throws. The update check is started without awaiting it, so the
        /// splash screen is usable at once, and any exception that escapes CheckUpdateNew is never
        /// observed.
        /// </summary>
        public SplashViewModel(IDeviceRunner runner)
        {
            CheckFolders();
            // Removes files from SystemSettings that Version.json does not list, before
            // ISystemSettings is resolved.
            ClearUnits();
            InitLanguages();
            _systemSettings = InstanceManager.Container.Resolve<ISystemSettings>();
            _deviceRunner = runner;
            RescanCommand = new RelayCommand(DoRescanCommand);
            // The Next command can execute only while AnyDevice is true, which is also what makes
            // the unchecked _descriptors[SelectedIndex] in ShowUserValidation hold.
            NextCommand = new RelayCommand(ShowUserValidation, () => AnyDevice);
            DemoCommand = new RelayCommand(IntoDemoMode);
            _descriptors = new ObservableCollection<DeviceDescriptor>();
            _selectedIndex = 0;
            // Fills the device list immediately, so the first view shows real results and
            // SelectedIndex starts at 0.
            DoRescanCommand();
            //Autoupdate
            DeleteOldVersionLogFile();
            // Deletes installer leftovers from an earlier update before a new check can download
            // anything.
            DeleteOldInstallFile();
            CheckFolders();
            Task.Run(async () =>
            {
                await CheckUpdateNew();
            });
        }

        /// <summary>
        /// Builds the seven selectable cultures; each Tag is passed to CultureInfo and stored in
        /// Settings.Default.UICulture, and the "da" item shows the dk image. If no Tag matches the
        /// saved culture, SelectedLanguage stays null.
        /// </summary>
        private void InitLanguages()
        {
            LanguageOptions = new List<LanguageItem>()
            {
                new LanguageItem()
                {
                    Tag = "de",
                    ImagePath = Resources.de,
                },

                new LanguageItem()
                {
                    Tag = "en",
                    ImagePath = Resources.en,
                },
                new LanguageItem()
                {
                    Tag = "fr",
                    ImagePath = Resources.fr,
                },
                new LanguageItem()
                {
                    Tag = "it",
                    ImagePath = Resources.it,
                },
                new LanguageItem()
                {
                    Tag = "da",
                    ImagePath = Resources.dk,
                },
                new LanguageItem()
                {
                    Tag = "es",
                    ImagePath = Resources.es,
                },
                new LanguageItem()
                {
                    Tag = "ru",
                    ImagePath = Resources.ru,
                }
        };

            foreach (var item in LanguageOptions)
            {
                // This assignment goes through the setter while _selectedLanguage is still null,
                // so it only stores the value, with no prompt and no restart.
                if (item.Tag == Settings.Default.UICulture)
                {
                    SelectedLanguage = item;
                    return;
                }
            }
        }

        public List<LanguageItem> LanguageOptions { get; set; }

        /// <summary>
        /// Every change after the first asks the user to restart. On OK the tag is saved and the
        /// process restarts; on Cancel the old selection and culture are restored.
        /// </summary>
        public LanguageItem SelectedLanguage
        {
            get => _selectedLanguage; set
            {
                if (_selectedLanguage != value)
                {
                    // First assignment, from InitLanguages or from the user's first pick when no
                    // saved culture matched: it is stored silently and no PropertyChanged is
                    // raised.
                    if (_selectedLanguage == null)
                    {
                        _selectedLanguage = value;
                        return;
                    }
                    else
                    {
                        // The thread's UI culture is switched before the prompt, so resources
                        // looked up for the prompt can come from the newly chosen language.
                        System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(value.Tag);
                        if (CustomMessageBox.Show(ResourcesUniq.Main_RestartApplicationMessage, Resources.Main_RestartApplicationMessageTitle, MessageBoxButton.OKCancel, MessageBoxImage.Asterisk) == MessageBoxResult.Cancel)
                        {
                            // On Cancel _selectedLanguage keeps the old item; the PropertyChanged
                            // raised below lets a bound selector snap back to it.
                            System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(_selectedLanguage.Tag);
                        }
                        else
                        {
                            _selectedLanguage = value;
                            // The saved tag is what InitLanguages matches against on the next
                            // start.
                            Settings.Default.UICulture = _selectedLanguage.Tag;
                            Settings.Default.Save();

                            // Restart launches a new instance, and Shutdown then ends this WPF
                            // application.
                            System.Windows.Forms.Application.Restart();
                            System.Windows.Application.Current.Shutdown();
                        }

                    }
                    RaisePropertyChanged(nameof(SelectedLanguage));
                }
            }
        }

        /// <summary>
        /// Replaces the list with the runner's current results and refreshes every property derived
        /// from it.
        /// </summary>
        private void DoRescanCommand()
        {
            _descriptors.Clear();
            foreach (var descriptor in _deviceRunner.FindDevice())
            {
                _descriptors.Add(descriptor);
            }

            // Reset to 0 even when nothing was found; BoardName guards the empty case itself.
            SelectedIndex = 0;
            RaisePropertyChanged(nameof(Descriptors));
            RaisePropertyChanged(nameof(DeviceFound));
            RaisePropertyChanged(nameof(FoundBackground));
            RaisePropertyChanged(nameof(AnyDevice));
            RaisePropertyChanged(nameof(DeviceCount));
        }

        /// <summary>
        /// Raised by StartWork after the configurator window is shown; nothing happens when there
        /// are no subscribers.
        /// </summary>
        public event Action HideWindow;
        public ICommand NextCommand { get; }
        public ICommand DemoCommand { get; }
        public ICommand RescanCommand { get; }

        [Localizable(false)]
        public int SelectedIndex
        {
            get => _selectedIndex;
            set
            {
                _selectedIndex = value;
                RaisePropertyChanged(nameof(SelectedIndex));
                RaisePropertyChanged(nameof(BoardName));
            }
        }

        /// <summary>
        /// Empty string when there are no devices; otherwise the board name of the selected
        /// descriptor.
        /// </summary>
        public string BoardName => _descriptors.Count > 0 ? _descriptors[SelectedIndex].BoardName : "";

        [Localizable(false)]
        public IEnumerable<DeviceDescriptor> Descriptors => _descriptors;

        public bool AnyDevice => DeviceCount > 0;

        public int DeviceCount => _descriptors.Count;

        /// <summary>
        /// Red when no device is found and dark green when one or more are.
        /// </summary>
        public Brush FoundBackground
        {
            get
            {
                if (DeviceCount == 0)
                {
                    return Brushes.Red;
                }

                if (DeviceCount > 0)
                {
                    return Brushes.DarkGreen;
                }

                return Brushes.Orange;
            }
        }

        public string DeviceFound
        {
            get
            {
                if (DeviceCount == 0)
                {
                    return Resources.Splash_DeviceNotFoundMessage;
                }

                // The count fills the placeholder in the resource text; for example, three devices
                // put 3 into the message.
                return string.Format(Resources.Splash_DeviceFound, DeviceCount);
            }
        }

        /// <summary>
        /// After a Yes confirmation and a successful factory-reset password dialog, this prepares
        /// the descriptor and starts FactoryReset mode. Any other answer returns without changes.
        /// </summary>
        private void GoToFactoryReset(DeviceDescriptor selectedDescriptor)
        {
            if (CustomMessageBox.Show(Resources.Message_DoYouWantToFactoryReset, Resources.Splash_WarningMessageWindowTitle, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                var resetPasswordWindow = new FactoryResetWindow();
                PasswordFactoryResetViewModel passwordFactoryResetViewModel = InstanceManager.Container.Resolve<PasswordFactoryResetViewModel>();
                resetPasswordWindow.SetViewModel(passwordFactoryResetViewModel);
                bool? result = resetPasswordWindow.ShowDialog();
                // ShowDialog gives false or null when the dialog is closed without success, so
                // only an explicit true continues.
                if (result != null && result == true)
                {
                    // An unknown unit type, other than 0xFF, is replaced by the first configured
                    // unit. If no units are configured, First throws, the catch swallows it, and
                    // the type stays as it was.
                    if ((_systemSettings.GetUnitSettings(selectedDescriptor.SystemType) == null)
                        && (selectedDescriptor.SystemType != 0xFF))
                    {
                        try
                        {
                            UnitSettings unit = _systemSettings.UnitsSettings.ToList().First();
                            selectedDescriptor.SystemType = unit.UnitId;
                        }
                        catch { }
                    }
                    // The descriptor gets this installation's customer ID, which is the mismatch
                    // ShowUserValidation may have reported.
                    selectedDescriptor.CustomerId = (uint)_systemSettings.CustomerSettings.CustomerId;
                    _systemSettings.CurrentUnit = selectedDescriptor.SystemType;
                    // The reset runs under an Installer account built here, not one taken from the
                    // password dialog.
                    var resetAccount = new Account("Installer", "5678",Roles.Installer);
                    StartWork(AppWorkMode.FactoryReset, resetAccount, selectedDescriptor);
                }
                return;
            }
        }

        /// <summary>
        /// Handler for Next. A customer ID mismatch or an unknown unit type ends in a warning and
        /// an offer to factory reset. A database generation mismatch only warns. Login goes ahead
        /// only when the password dialog succeeds.
        /// </summary>
        private void ShowUserValidation()
        {
            // Safe to index because the command cannot execute with an empty list.
            var selectedDescriptor = _descriptors[SelectedIndex];
            if (_systemSettings.CustomerSettings.CustomerId != selectedDescriptor.CustomerId)
            {
                CustomMessageBox.Show(Resources.Splashl_WarningCastomerIdMessage, Resources.Splash_WarningMessageWindowTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                // IDs in _blockList see the warning but get no reset offer; both paths return
                // without logging in.
                if (!_blockList.Contains(selectedDescriptor.CustomerId))
                    GoToFactoryReset(selectedDescriptor);
                return;
            }

            if ((_systemSettings.GetUnitSettings(selectedDescriptor.SystemType) == null) && (selectedDescriptor.SystemType != 0xFF))
            {
                CustomMessageBox.Show(string.Format(Resources.Splashl_WarningUnitdMessage, selectedDescriptor.SystemType),
                    Resources.Splash_WarningMessageWindowTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                GoToFactoryReset(selectedDescriptor);
                return;
            }
            else
                _systemSettings.CurrentUnit = selectedDescriptor.SystemType;

            var rtdbStorage = InstanceManager.Container.Resolve<RtdbConstStorage>();
            // A different database generation between device and tool is only reported; the login
            // still continues.
            if (selectedDescriptor.RtdbGenerateVersion != rtdbStorage.DbGenerationId)
            {
                // Format arguments in order: this assembly's version, the device firmware version,
                // the local generation ID and the device's generation ID.
                CustomMessageBox.Show(string.Format(ResourcesUniq.Splashl_WarningRtdbIdMessage, Assembly.GetExecutingAssembly().GetName().Version,
                    selectedDescriptor.FirmwareVersion, rtdbStorage.DbGenerationId, selectedDescriptor.RtdbGenerateVersion),
                    Resources.Splash_WarningMessageWindowTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
            }

            var passwordWindow = new PasswordWindow();
            // Resolved through the interface here, while IntoDemoMode resolves the concrete
            // PasswordViewModel.
            var passwordViewModel = InstanceManager.Container.Resolve<IPasswordViewModel>();
            passwordWindow.SetViewModel(passwordViewModel);
            bool? result = passwordWindow.ShowDialog();
            if (result != null && result == true)
            {
                Account curAccount = passwordViewModel.GetAccont();
                StartWork(AppWorkMode.Board, curAccount, selectedDescriptor);
                return;
            }
        }

        /// <summary>
        /// IsFactoryReset is set before the view model is attached, and the controller and
        /// policeman are prepared before the window is shown. The splash is hidden, and Raid and
        /// SetBusy(true) are called only after Show. Demo mode also sends FirmwareImportCompleted
        /// through the notifier.
        /// </summary>
        private void StartWork(AppWorkMode workMode, Account curAccount, DeviceDescriptor devdescriptor)
        {
            var configView = InstanceManager.Container.Resolve<IConfiguratorView>();
            var configViewModel = InstanceManager.Container.Resolve<IConfiguratorViewModel>();
            configViewModel.IsFactoryReset = workMode == AppWorkMode.FactoryReset;
            configView.SetViewModel(configViewModel);
            var generalController = InstanceManager.Container.Resolve<GeneralController>();
            // devdescriptor is null in demo mode.
            generalController.Init(workMode, curAccount, devdescriptor);
            var policeman = InstanceManager.Container.Resolve<IPoliceman>();
            policeman.SetRole(curAccount.Role);
            configView.Show();
            if (HideWindow != null)
            {
                HideWindow();
            }
            policeman.Raid();
            policeman.SetBusy(true);
            if (workMode == AppWorkMode.Demo)
            {
                InstanceManager.Container.Resolve<INotifier>().Notify(ApplicationEventTypes.FirmwareImportCompleted, new InformedEventArgs());
            }
            return;
        }

        /// <summary>
        /// The demo flag is set only after a successful password dialog, and no device descriptor
        /// is passed on.
        /// </summary>
        private void IntoDemoMode()
        {
            var passwordWindow = new PasswordWindow();
            var passwordViewModel = InstanceManager.Container.Resolve<PasswordViewModel>();
            passwordWindow.SetViewModel(passwordViewModel);
            bool? result = passwordWindow.ShowDialog();
            if (result != null && result == true)
            {
                _systemSettings.IsDemoSettings = true;
                Account curAccount = passwordViewModel.GetAccont();
                StartWork(AppWorkMode.Demo, curAccount, null);
                return;
            }
        }

        #region Autoupdate
        /// <summary>
        /// Reads Updates.json from GeneralPath. A missing file gives defaults: the built-in list
        /// URL, an empty PreferredVersion and IsLastVersion true. An unreadable file gives null,
        /// and CheckUpdateNew then skips the remote check.
        /// </summary>
        private SourceUpdates GetSourceUpdates()
        {
            SourceUpdates result = null;
            string SourcePathSetting = Path.Combine(GeneralPath, "Updates.json");
            if (File.Exists(SourcePathSetting))
            {
                try
                {
                    var json = File.ReadAllText(SourcePathSetting);
                    var serializer = new DataContractJsonSerializer(typeof(SourceUpdates));
                    using (var ms = new MemoryStream(Encoding.UTF8.GetBytes(json)))
                        result = (SourceUpdates)serializer.ReadObject(ms);
                    if (result != null)
                    {
                        // An empty PreferredVersion always means "take the newest released build",
                        // whatever IsLastVersion was in the file.
                        if (string.IsNullOrEmpty(result.PreferredVersion))
                            result.IsLastVersion = true;
                        if (string.IsNullOrEmpty(result.URlListOfVersion))
                            result.URlListOfVersion = "https://updates.example/pctool/PCToolVersion.json";
                    }
                }
                catch
                {

                }
            }
            else
            {
                result = new SourceUpdates();
                result.URlListOfVersion = "https://updates.example/pctool/PCToolVersion.json";
                result.PreferredVersion = "";
                result.IsLastVersion = true;
            }

            return result;
        }

        /// <summary>
        /// Runs on a thread-pool thread. It fetches the remote list and picks a release. If that
        /// release is newer than this tool, it offers a tool update; otherwise it compares firmware
        /// and database dates and offers a module update. It ends with a reminder every 30 days.
        /// </summary>
        private async Task CheckUpdateNew()
        {
            // Zero means no timestamp was ever stored; seeding it with the current time makes the
            // 30-day reminder count from the first run.
            if (Settings.Default.LastDateCheckUpdtate == 0)
            {
                Settings.Default.LastDateCheckUpdtate = DateTimeConverter.ConvertToUnixTimestamp(DateTime.Now);
                Settings.Default.Save();
            }
            var source = GetSourceUpdates();
            if (source != null)
            {
                CookieContainer myContainer = new CookieContainer();
                // Synchronous request on the background thread, limited by the 5000 ms timeout set
                // below.
                HttpWebRequest Request = (HttpWebRequest)WebRequest.CreateHttp(source.URlListOfVersion);
                Request.Method = "GET";
                Request.KeepAlive = true;
                Request.CookieContainer = myContainer;

                Request.Timeout = 5000;
                updateResponse = null;
                try
                {
                    using (var myResponse = Request.GetResponse())
                    {
                        using (var myResponseStream = myResponse.GetResponseStream())
                        {
                            using (var sr = new StreamReader(myResponseStream, Encoding.UTF8, true))
                            {
                                var text = sr.ReadToEnd();
                                // Removes any U+FEFF or U+200B characters left at either end of
                                // the text before it goes to DataContractJsonSerializer.
                                text = text.Trim('\uFEFF', '\u200B');
                                var serializer = new DataContractJsonSerializer(typeof(Updates));
                                using (var ms = new MemoryStream(Encoding.UTF8.GetBytes(text)))
                                    updateResponse = (Updates)serializer.ReadObject(ms);
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
                // Any network or parse failure leaves updateResponse null, and only the reminder
                // at the end runs.
                if (updateResponse != null)
                {
                    string custommerName = "Zalbelix";
                    Custommer custommer = updateResponse.Custommers.FirstOrDefault(c => c.Name == custommerName);
                    selectedRelease = null;
                    // The newest mode takes the Released entry with the highest PCVersion;
                    // otherwise it takes the first release whose PCVersion equals the one from
                    // Updates.json, whatever its status.
                    if (source.IsLastVersion)
                        selectedRelease = custommer.Releases.Where(r => r.Status == "Released")
                            .OrderByDescending(r => r.PCVersion).FirstOrDefault();
                    else
                        selectedRelease = custommer.Releases.Where(r => r.PCVersion == source.PCVersion).FirstOrDefault();
                    if (selectedRelease != null)
                    {
                        var selectedPcToolVersion = new Version(selectedRelease.Version);
                        var currentPcToolVersion = Assembly.GetExecutingAssembly().GetName().Version;
                        if (!string.IsNullOrEmpty(source.PreferredVersion))
                        {
                            currentPcToolVersion = new Version(0, 0, 0, 0);
                        }
                        if (selectedPcToolVersion.CompareTo(currentPcToolVersion) > 0)
                        {
                            // The message box must run on the UI thread, so the dialog result is
                            // passed back through Dispatcher.Invoke.
                            if (Application.Current.Dispatcher.Invoke(() =>
                            {
                                return CustomMessageBox.ShowYesNo(Resources.Update_MessageText, Resources.Update_MessageCaption, Resources.Update_ButtonYes, Resources.Update_ButtonNo);
                            }) == MessageBoxResult.Yes)
                            {
                                try
                                {
                                    ShowUpdate = Visibility.Visible;
                                    Status = "Downloading... ";
                                    // Returns as soon as the download has started; extraction and
                                    // the installer run later in wc_DownloadFileCompleted.
                                    await DownloadPCTool(selectedRelease.PCTool_Url);
                                }
                                catch { }
                            }
                        }
                        else
                        {
                            // Module check, reached only when the tool is up to date. If no
                            // firmware file was found, currentFirmwareVersion is null and
                            // Version.CompareTo(null) returns 1, so a firmware update is offered.
                            var firmwareVersion = new Version(selectedRelease.Firmware_Version);
                            var currentFirmwareVersion = GetVersionOfFirmware();
                            // DateTime.Parse uses the current culture; only the date part of this
                            // value is compared with the stored RTDB_Date.
                            var rtdbDate = DateTime.Parse(selectedRelease.RTDB_RevsionDate);
                            // A Version.json that can't be read counts as no database version.
                            rtdbInfo = GetInfoOfRTDB() ?? new InfoRtdb();

                            if ((firmwareVersion.CompareTo(currentFirmwareVersion) > 0) || (DateTime.Compare(rtdbDate.Date, rtdbInfo.RTDB_Date) > 0))
                            {
                                try
                                {
                                    if (Application.Current.Dispatcher.Invoke(() =>
                                    {
                                        return CustomMessageBox.ShowYesNo(Resources.Update_ModuleMessageText, Resources.Update_MessageCaption, Resources.Update_ButtonYes, Resources.Update_ButtonNo);
                                    }) == MessageBoxResult.Yes)
                                    {
                                        // Each unit name becomes its own XML download aimed at
                                        // SystemSettings; for example, item "X" gives the URL
                                        // RTDB_Url + "Unit_X.xml" and the file Unit_X.xml.
                                        if (DateTime.Compare(rtdbDate.Date, rtdbInfo.RTDB_Date) > 0)
                                            foreach (var item in selectedRelease.RTDB_Units)
                                            {
                                                modules.Add(new ModuleUpdate { Uri = new Uri(selectedRelease.RTDB_Url + "Unit_" + item + ".xml"), ArchiveName = "Unit_" + item + ".xml", DestenetionFolder = SystemSettingsFolder });
                                            }
                                        if (firmwareVersion.CompareTo(currentFirmwareVersion) > 0)
                                        {
                                            // The firmware file is named after the last segment of
                                            // its URL path and goes to Firmwares; UnPackZipFiles
                                            // extracts it there only if that name ends in .zip.
                                            var uri = new Uri(selectedRelease.Firmware_Url); modules.Add(new ModuleUpdate { Uri = uri, ArchiveName = Path.GetFileName(uri.LocalPath), DestenetionFolder = FirmwaresFolder });
                                        }
                                        ShowUpdate = Visibility.Visible;
                                        Status = "Downloading modules... ";
                                        // Waits for every module download, then runs the fixed
                                        // validate, delete, move and record chain inside
                                        // DownloadFiles.
                                        await DownloadFiles();
                                    }
                                }
                                catch (Exception) { }
                            }
                        }
                    }
                }
            }
            // 30 * 24 * 3600 = 2,592,000 seconds, or 30 days. The reminder appears whatever the
            // update outcome, even when the remote list could not be read, and it resets the
            // stamp.
            if ((DateTimeConverter.ConvertToUnixTimestamp(DateTime.Now) - Settings.Default.LastDateCheckUpdtate) >= (30 * 24 * 3600))
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    CustomMessageBox.ShowOK(Resources.Update_MessageText2, Resources.Update_MessageCaption2, "OK");
                    Settings.Default.LastDateCheckUpdtate = DateTimeConverter.ConvertToUnixTimestamp(DateTime.Now);
                    Settings.Default.Save();
                });
            }
        }

        /// <summary>
        /// First removes downloaded XML that no successful module owns. Then it tries to load every
        /// remaining file whose full path contains "Unit_" as XML. Failures mark their module as
        /// failed, are listed in an error dialog and are deleted by a second cleanup. Returns true
        /// only when nothing failed.
        /// </summary>
        private bool CheckUnitsSettings()
        {
            CleanUpXmlFiles();

            var downloadPath = Path.Combine(GeneralPath, DownloadFolder);
            var errorCount = 0;
            var errors = "";
            var unitFile = "";

            var files = Directory.GetFiles(downloadPath, "*.xml");
            var regexPattern = "(Unit_)";
            var regex = new Regex(regexPattern);
            foreach (var file in files)
            {
                try
                {
                    unitFile = file;
                    // The regex matches anywhere in the full path, directory names included.
                    if (regex.Match(unitFile).Success)
                    {
                        // The loaded document is not used; only whether it parses matters.
                        var unitSettings = System.Xml.Linq.XDocument.Load(unitFile);
                    }
                }
                catch (Exception)
                {
                    errorCount += 1;
                    var module = modules.FirstOrDefault(m => m.ArchiveName == Path.GetFileName(unitFile));
                    errors = errors + Path.GetFileName(unitFile) + "\r\n";
                    if (module != null)
                        module.Status = false;
                }
            }

            if (errorCount > 0)
            {
                // Invalid unit files keep the stored revision date from advancing, so the database
                // update is offered again later.
                RTDBNeedUpdate = false;
                string message = errorCount == 1 ? "The new configuration file for the unit is incorrect.:\r\n" + errors : "New configuration files for some units are incorrect:\r\n" + errors;

                Application.Current.Dispatcher.Invoke(() =>
                {
                    CustomMessageBox.Show(message, Resources.Database_ExportErrorMessageTitle, MessageBoxButton.OK, MessageBoxImage.Error);
                });
                CleanUpXmlFiles();
            }

            return errorCount == 0;
        }

        /// <summary>
        /// In SystemSettings, deletes each existing Unit_ file whose base name matches a
        /// successfully downloaded module, so the new file can be moved in under a possibly
        /// different suffix. Returns false when the folder is missing or any delete fails.
        /// </summary>
        private bool DeleteUnitFiles()
        {
            string SystemSettingsPath = Path.Combine(GeneralPath, SystemSettingsFolder);
            if (!Directory.Exists(SystemSettingsPath))
            {
                return false;
            }

            var files = Directory.GetFiles(SystemSettingsPath, "Unit_*.xml");

            // Group 1 is everything between "Unit_" and the last "_x" before ".xml", where x is
            // one letter, digit or comma, in either case. For example, "Unit_Pump_3_B.xml" gives
            // base "Pump_3", so a downloaded Unit_Pump_3_B.xml removes an old Unit_Pump_3_A.xml.
            var filePattern = @"^Unit_(.+)_([A-Z,0-9])\.xml$";
            Regex regex = new Regex(filePattern, RegexOptions.IgnoreCase);

            List<string> errors = new List<string>();

            foreach (var filePath in files)
            {
                var fileName = Path.GetFileName(filePath);
                var match = regex.Match(fileName);

                if (match.Success)
                {

                    string baseName = match.Groups[1].Value;
                    var module = modules.FirstOrDefault(m => m.Status && regex.IsMatch(m.ArchiveName) && regex.Match(m.ArchiveName).Groups[1].Value == baseName);
                    if (module != null)
                    {
                        try
                        {
                            File.Delete(filePath);
                        }
                        catch (Exception)
                        {
                            errors.Add(fileName);
                        }
                    }
                }
            }

            if (errors.Any())
            {
                string errorMessage = "The following files encountered errors during deletion:\n" + string.Join("\n", errors);

                Application.Current.Dispatcher.Invoke(() =>
                {
                    CustomMessageBox.Show(errorMessage, Resources.Database_ExportErrorMessage, MessageBoxButton.OK, MessageBoxImage.Error);
                });

                return false;
            }

            return true;
        }


        /// <summary>
        /// Both steps always run, because each result is stored before the &amp;&amp;; the success
        /// dialog appears only when both succeeded.
        /// </summary>
        private bool UnPackFiles()
        {
            var zipResult = UnPackZipFiles();
            var otherResult = MoveOtherFiles();
            if (zipResult && otherResult)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    CustomMessageBox.Show("All files unpacked successfully.", "Success", MessageBoxButton.OK, MessageBoxImage.Information);
                });
                return true;
            }
            return false;
        }

        private bool UnPackZipFiles()
        {
            List<string> errors = new List<string>();
            // Every .zip module is attempted whatever its Status, and each extracts into its own
            // destination folder under GeneralPath.
            foreach (var item in modules.Where(m => Path.GetExtension(m.ArchiveName).Equals(".zip", StringComparison.OrdinalIgnoreCase)))
            {
                try
                {
                    var sourceArchiveFilePath = Path.Combine(GeneralPath, DownloadFolder, item.ArchiveName);
                    var destenetionFolder = Path.Combine(GeneralPath, item.DestenetionFolder);
                    Unzip unzip = new Unzip(sourceArchiveFilePath);
                    unzip.ExtractToDirectory(destenetionFolder);
                }
                catch (Exception)
                {
                    errors.Add(item.ArchiveName);
                }
            }

            if (errors.Any())
            {
                string errorMessage = "The following zip files encountered errors during unpacking:\n" + string.Join("\n", errors);

                Application.Current.Dispatcher.Invoke(() =>
                {
                    CustomMessageBox.Show(errorMessage, Resources.Database_ExportErrorMessage, MessageBoxButton.OK, MessageBoxImage.Error);
                });

                return false;
            }

            return true;
        }

        private bool MoveOtherFiles()
        {
            List<string> errors = new List<string>();
            // Only .xml modules that downloaded and validated successfully are moved, keeping
            // their file name, from Downloads to their destination folder.
            foreach (var item in modules.Where(m => Path.GetExtension(m.ArchiveName).Equals(".xml", StringComparison.OrdinalIgnoreCase)))
            {
                if (item.Status)
                {
                    try
                    {
                        var sourceArchiveFilePath = Path.Combine(GeneralPath, DownloadFolder, item.ArchiveName);
                        var destenetionFolder = Path.Combine(GeneralPath, item.DestenetionFolder, item.ArchiveName);
                        File.Move(sourceArchiveFilePath, destenetionFolder);
                    }
                    catch (Exception)
                    {
                        errors.Add(item.ArchiveName);
                    }
                }
            }

            if (errors.Any())
            {
                // A failed move also keeps the revision date from advancing, and
                // ReinitUnitsSettings is skipped.
                RTDBNeedUpdate = false;
                string errorMessage = "The following files encountered errors during moving:\n" + string.Join("\n", errors);

                Application.Current.Dispatcher.Invoke(() =>
                {
                    CustomMessageBox.Show(errorMessage, Resources.Database_ExportErrorMessage, MessageBoxButton.OK, MessageBoxImage.Error);
                });

                return false;
            }
            // Reached only when every move succeeded.
            _systemSettings.ReinitUnitsSettings();
            return true;
        }

        /// <summary>
        /// Overwrites Version.json with the current rtdbInfo. Serialization and write errors are
        /// swallowed, so a failed write leaves the previous file in place.
        /// </summary>
        private void SaveInfoRTDB()
        {
            var pathToRTDBInfoFile = Path.Combine(GeneralPath, SystemSettingsFolder, "Version.json");
            try
            {
                var serializer = new DataContractJsonSerializer(typeof(InfoRtdb));
                using (var ms = new MemoryStream())
                {
                    serializer.WriteObject(ms, rtdbInfo);
                    File.WriteAllText(pathToRTDBInfoFile, Encoding.UTF8.GetString(ms.ToArray()));
                }
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// At startup, deletes every file in SystemSettings except Version.json, names containing
        /// "Custom_" and names listed in RTDB_Units. When Version.json exists but cannot be read,
        /// GetInfoOfRTDB gives null and nothing is deleted.
        /// </summary>
        private void ClearUnits()
        {
            var rtdbInfo = GetInfoOfRTDB();
            if (rtdbInfo == null)
                return;
            var files = Directory.GetFiles(Path.Combine(GeneralPath, SystemSettingsFolder));
            foreach (var file in files)
            {
                var name = Path.GetFileName(file);
                // Contains on the file name is a substring test; the RTDB_Units entries are plain
                // file names written by UpdateVersionRTDB.
                if (!name.Contains("Version.json") && !name.Contains("Custom_") && !rtdbInfo.RTDB_Units.Contains(name))
                {
                    try
                    {
                        File.Delete(file);
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// There are three outcomes. A missing file gives a new InfoRtdb with a filled revision
        /// string, a readable file gets an empty revision string filled the same way, and a parse
        /// failure gives null.
        /// </summary>
        private InfoRtdb GetInfoOfRTDB()
        {
            InfoRtdb rtdbInfo = null;
            string urlToRTDBInfoFile = Path.Combine(GeneralPath, SystemSettingsFolder, "Version.json");
            if (File.Exists(urlToRTDBInfoFile))
            {
                try
                {
                    var json = File.ReadAllText(urlToRTDBInfoFile);
                    var serializer = new DataContractJsonSerializer(typeof(InfoRtdb));
                    using (var ms = new MemoryStream(Encoding.UTF8.GetBytes(json)))
                        rtdbInfo = (InfoRtdb)serializer.ReadObject(ms);
                    if (rtdbInfo != null)
                    {
                        if (string.IsNullOrEmpty(rtdbInfo.RTDB_RevsionDate))
                            rtdbInfo.RTDB_RevsionDate = DateTime.MinValue.ToString("dd-MM-YYYYY");
                    }
                }
                catch
                {

                }
            }
            else
            {
                rtdbInfo = new InfoRtdb();
                rtdbInfo.RTDB_RevsionDate = DateTime.MinValue.ToString("dd-MM-YYYYY");
            }

            return rtdbInfo;
        }

        /// <summary>
        /// Scans each .bin in Firmwares as text for the case-insensitive version marker. Only files
        /// with exactly one match count, and a later file overwrites an earlier result. Returns
        /// null when the folder is missing, empty or has no qualifying file.
        /// </summary>
        private Version GetVersionOfFirmware()
        {
            Version result = null;
            string FirmwareTemplate = $@"VALBETRA DORNEZO MPCB FW v\d{{1}}.\d{{2}}";
            string FirmwaresPath = Path.Combine(GeneralPath, FirmwaresFolder);
            if (Directory.Exists(FirmwaresPath))
            {
                var files = Directory.GetFiles(FirmwaresPath, "*.bin");
                if ((files != null) && (files.Length > 0))
                {
                    foreach (var file in files)
                    {
                        try
                        {
                            var fileBody = File.ReadAllText(file);
                            Regex FirmwareRegx = new Regex(FirmwareTemplate, RegexOptions.IgnoreCase | RegexOptions.Compiled);
                            MatchCollection versions = FirmwareRegx.Matches(fileBody);
                            if (versions.Count == 1)
                            {
                                foreach (var version in versions)
                                {
                                    // Substring(26) drops the 26-character prefix up to and
                                    // including the "v"; for example, "VALBETRA DORNEZO MPCB FW
                                    // v1.23" becomes "1.23", which parses as Version 1.23.
                                    result = new Version(version.ToString().Substring(26));
                                }
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
            return result;
        }

        private async Task DownloadPCTool(string url)
        {
            var uri = new Uri(url);
            // The archive takes the last segment of the URL path as its name, and the completion
            // handler later opens that file in Downloads.
            PCToolArchive = Path.GetFileName(uri.LocalPath);
            await DownloadFile(url, PCToolArchive);
        }

        /// <summary>
        /// DownloadFileAsync starts the transfer and returns, so this task completes right away;
        /// progress and completion arrive through the two handlers. The catch only sees failures
        /// that happen while starting, such as a null URL becoming "" and failing to form a Uri.
        /// </summary>
        private async Task DownloadFile(string url, string filename)
        {
            using (WebClient webClient = new WebClient())
            {
                webClient.DownloadProgressChanged += wc_DownloadProgressChanged;
                webClient.DownloadFileCompleted += wc_DownloadFileCompleted;
                try
                {
                    webClient.DownloadFileAsync(new Uri(url ?? ""), Path.Combine(GeneralPath, DownloadFolder, filename));
                }
                catch (Exception)
                {
                    CustomMessageBox.Show("Update failed. Download failed. We recommend that you update manually.", Resources.Database_ExportErrorMessage, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        /// <summary>
        /// Starts one WebClient per module so all downloads run at once, each completion handler
        /// recording success in Status, and waits for them all. Then it runs validation,
        /// replacement deletion, moving and unpacking, installer cleanup and the Version.json
        /// update, in that order.
        /// </summary>
        private async Task DownloadFiles()
        {
            List<Task> downloadTasks = new List<Task>();
            foreach (var module in modules)
            {
                WebClient webClient = new WebClient();
                webClient.DownloadProgressChanged += wc_DownloadProgressChanged;
                webClient.DownloadFileCompleted += (sender, e) =>
                {
                    if (e.Error != null)
                    {
                        module.Status = false;
                        return;
                    }

                    module.Status = true;
                };

                var filepath = Path.Combine(GeneralPath, DownloadFolder, module.ArchiveName);
                try
                {
                    // A failure while starting only marks this module as failed; the other
                    // downloads still run.
                    var task = webClient.DownloadFileTaskAsync(module.Uri, filepath);
                    downloadTasks.Add(task);
                }
                catch (Exception)
                {
                    module.Status = false;
                }

            }
            try
            {
                // Download exceptions are swallowed here because the completion handlers have
                // already recorded each failure in Status.
                await Task.WhenAll(downloadTasks);
            }
            catch (Exception)
            {
            }

            if (modules.Any(x => !x.Status))
            {
                // Any failed module keeps the stored revision date unchanged, so the update is
                // offered again later.
                RTDBNeedUpdate = false;
                Application.Current.Dispatcher.Invoke(() =>
                {
                    CustomMessageBox.Show("Valbetra.Dornezo.Configurator.Resources.UpdateFailed", Resources.Database_ExportErrorMessage, MessageBoxButton.OK, MessageBoxImage.Error);
                });
            }
            // Validation must come before DeleteUnitFiles and the move, so invalid files end up
            // with Status false and neither replace old files nor get moved.
            CheckUnitsSettings();
            DeleteUnitFiles();
            UnPackFiles();
            DeleteNewInstallFile();
            UpdateVersionRTDB();

        }

        /// <summary>
        /// Rebuilds RTDB_Units from the Unit_ and Custom_ files actually present in SystemSettings,
        /// then saves. The revision date advances only when no step cleared RTDBNeedUpdate.
        /// </summary>
        private void UpdateVersionRTDB()
        {
            rtdbInfo.RTDB_Units = new List<string>(); if (RTDBNeedUpdate) { rtdbInfo.RTDB_RevsionDate = selectedRelease.RTDB_RevsionDate; }
            var filesArray = Directory.GetFiles(Path.Combine(GeneralPath, SystemSettingsFolder), "*.xml");
            // Only names with a single-character suffix are listed. Because ClearUnits deletes
            // unlisted files other than Custom_ ones, a file such as Unit_Pump.xml would be
            // removed on the next start.
            var filePattern = @"^(Unit|Custom)_(.+)_([A-Z,0-9])\.xml$";
            Regex regex = new Regex(filePattern, RegexOptions.IgnoreCase);
            foreach (var filePath in filesArray)
            {
                var fileName = Path.GetFileName(filePath);
                var match = regex.Match(fileName);

                if (match.Success)
                {
                    rtdbInfo.RTDB_Units.Add(fileName);
                }

            }
            SaveInfoRTDB();
        }

        /// <summary>
        /// Deletes each downloaded XML that belongs to no module or to a failed one; delete errors
        /// are ignored.
        /// </summary>
        private void CleanUpXmlFiles()
        {
            var downloadPath = Path.Combine(GeneralPath, DownloadFolder);

            if (!Directory.Exists(downloadPath))
            {
                return;
            }

            var files = Directory.GetFiles(downloadPath, "*.xml");

            foreach (var file in files)
            {
                var fileName = Path.GetFileName(file);
                var module = modules.FirstOrDefault(m => m.ArchiveName == fileName);
                if (module == null || !module.Status)
                {
                    try
                    {
                        File.Delete(file);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }
        /// <summary>
        /// Startup cleanup of .zip, .msi and .exe files in Downloads. A file that cannot be deleted
        /// is skipped, and a missing folder or an enumeration error ends the method quietly.
        /// </summary>
        private void DeleteOldInstallFile()
        {
            try
            {
                string downloadPath = Path.Combine(GeneralPath, DownloadFolder);
                if (Directory.Exists(downloadPath))
                {
                    string[] extensions = { "*.zip", "*.msi", "*.exe" };
                    foreach (string extension in extensions)
                    {
                        var files = Directory.GetFiles(downloadPath, extension);
                        foreach (var file in files)
                        {
                            try
                            {
                                File.Delete(file);
                            }
                            catch (Exception)
                            {
                                continue;
                            }

                        }
                    }
                }
            }
            catch { }
        }
        /// <summary>
        /// Runs the same removal after a module update, which also removes the downloaded firmware
        /// archive after it has been extracted.
        /// </summary>
        private void DeleteNewInstallFile()
        {
            try
            {
                string downloadPath = Path.Combine(GeneralPath, DownloadFolder);
                if (Directory.Exists(Path.Combine(downloadPath)))
                {
                    string[] extensions = { "*.zip", "*.msi", "*.exe" };
                    foreach (string extension in extensions)
                    {
                        var files = Directory.GetFiles(downloadPath, extension);
                        foreach (var file in files)
                        {
                            try
                            {
                                File.Delete(file);
                            }
                            catch (Exception)
                            {
                                continue;
                            }

                        }
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Creates Downloads, Firmwares and SystemSettings when they are missing; CreateDirectory
        /// also creates GeneralPath itself if needed.
        /// </summary>
        private void CheckFolders()
        {
            if (!Directory.Exists(Path.Combine(GeneralPath, DownloadFolder)))
            {
                Directory.CreateDirectory(Path.Combine(GeneralPath, DownloadFolder));
            }
            if (!Directory.Exists(Path.Combine(GeneralPath, FirmwaresFolder)))
            {
                Directory.CreateDirectory(Path.Combine(GeneralPath, FirmwaresFolder));
            }
            if (!Directory.Exists(Path.Combine(GeneralPath, SystemSettingsFolder)))
            {
                Directory.CreateDirectory(Path.Combine(GeneralPath, SystemSettingsFolder));
            }
        }

        /// <summary>
        /// Deletes every file in the Log folder except those matching _masksOfCurrentLogfiles. If
        /// the Log folder is missing, GetFiles throws and the outer catch ends the method.
        /// </summary>
        private void DeleteOldVersionLogFile()
        {
            try
            {
                var logFolderPath = Path.Combine(GeneralPath, "Log");
                var files = Directory.GetFiles(logFolderPath);
                if (files.Length > 0)
                    foreach (var file in files)
                    {
                        if (!_masksOfCurrentLogfiles.ToList().Any(x => file.Contains(x)))
                            try
                            {
                                // GetFiles already returns full paths, and Path.Combine returns
                                // its second argument unchanged when that argument is rooted.
                                File.Delete(Path.Combine(logFolderPath, file));
                            }
                            catch { }
                    }
            }
            catch { }
        }

        /// <summary>
        /// Shared by every WebClient; during concurrent module downloads the bar shows whichever
        /// download reported last.
        /// </summary>
        private void wc_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            ProgresValue = e.ProgressPercentage;
        }

        /// <summary>
        /// Attached only to the tool download. It extracts the archive into Downloads itself, runs
        /// setup.exe from there, resets the reminder stamp and shuts the application down. e.Error
        /// is not checked, so a failed download shows up as the unpack error.
        /// </summary>
        private async void wc_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            await Task.Delay(1000);
            try
            {
                ProgresValue = 100;
                ShowProgresValue = Visibility.Collapsed;
                Status = Resources.Update_Unpacking;
                Unzip unzip = new Unzip(Path.Combine(GeneralPath, DownloadFolder, PCToolArchive));
                unzip.ExtractToDirectory(Path.Combine(GeneralPath, DownloadFolder));
                await Task.Delay(1000);
            }
            catch (Exception)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    CustomMessageBox.Show(Resources.Update_UnpackFailed, Resources.Database_ExportErrorMessage, MessageBoxButton.OK, MessageBoxImage.Error);
                });
                return;
            }
            try
            {
                Status = Resources.Update_RunInstaller;
                await Task.Delay(1000);
                ProcessStartInfo startInfo = new ProcessStartInfo
                {
                    CreateNoWindow = false,
                    UseShellExecute = false,
                };
                // The installer is started with no arguments.
                string arguments = "";
                startInfo.Arguments = arguments;
                startInfo.FileName = Path.Combine(GeneralPath, DownloadFolder, "setup.exe");
                Process.Start(startInfo);
                // Restarts the 30-day reminder interval from the moment the installer is launched.
                Settings.Default.LastDateCheckUpdtate = DateTimeConverter.ConvertToUnixTimestamp(DateTime.Now);
                Settings.Default.Save();
                Application.Current.Dispatcher.Invoke(() => { Application.Current.Shutdown(); });
            }
            catch (Exception)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    CustomMessageBox.Show(Resources.Update_RunFailed, Resources.Database_ExportErrorMessage, MessageBoxButton.OK, MessageBoxImage.Error);
                });
            }
        }

        /// <summary>
        /// Download percentage, 0 to 100, bound for the progress bar.
        /// </summary>
        public int ProgresValue
        {
            get
            {
                return _progresValue;
            }
            set
            {
                _progresValue = value;
                RaisePropertyChanged("ProgresValue");
            }
        }
        public string Status
        {
            get => _status; set
            {
                _status = value;
                RaisePropertyChanged(nameof(Status));
            }
        }

        /// <summary>
        /// Starts Hidden and is set to Collapsed once the tool download completes.
        /// </summary>
        public Visibility ShowProgresValue
        {
            get => _showprogresValue; set
            {
                _showprogresValue = value;
                RaisePropertyChanged(nameof(ShowProgresValue));
            }
        }
        /// <summary>
        /// Starts Hidden and becomes Visible once the user accepts either kind of update.
        /// </summary>
        public Visibility ShowUpdate
        {
            get => _showupdate; set
            {
                _showupdate = value;
                RaisePropertyChanged(nameof(ShowUpdate));
            }
        }
        #endregion
    }

}
