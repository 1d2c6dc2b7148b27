/*
 * Drives the startup window. It lists the devices reported by the injected IDeviceRunner and lets
 * the user pick one by index. After customer, unit and database checks and a password dialog, it
 * hands the chosen device to the configurator window, or opens the same window in demo mode with
 * no device. The constructor scans for devices at once and then runs the update check, which
 * queries an update server and may download and unpack an installer, start it and shut the
 * application down. Choosing a language saves the culture setting and restarts the application.
 * State shared across these paths is held in the device collection, the selected index, and the
 * progress and status properties that the update routine sets.
 */
namespace Valbetra.Dornezo.Configurator.ViewModels
{
    #region Usings

    using Valbetra.Dornezo.Configurator.Models;
    using Valbetra.Dornezo.Configurator.Policy;
    using Valbetra.Dornezo.Configurator.Properties;
    using Valbetra.Dornezo.Configurator.View;
    using Valbetra.Dornezo.Core;
    using Valbetra.Dornezo.Rtdb;

    using GalaSoft.MvvmLight.Command;

    using Microsoft.Practices.Unity;

    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Net.Security;
    using System.Reflection;
    using System.Runtime.InteropServices.ComTypes;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Markup;
    using System.Windows.Media;

    #endregion

    [Localizable(true)]
    internal sealed class SplashViewModel : ViewModelLocal, ISplashViewModel
    {
        #region Constructors and Destructors

        /// <summary>
        /// The order matters here: the descriptor collection must exist before DoRescanCommand
        /// fills it. CheckUpdate has no await that yields, so its web request (Timeout 5000 ms),
        /// any prompts and the start of a download all run synchronously inside this constructor.
        /// The returned task is discarded, and the method catches its own exceptions.
        /// </summary>
        public SplashViewModel(IDeviceRunner runner)
        {
            // http://msdn.microsoft.com/en-us/library/bb126345.aspx
            // The UnityContainer class implements IServiceProvider, and you query for 
            // registered services using the Resolve method (technically, this is using an 
            // explicit interface implementation). Since resolving the ISystemSettings is a pretty
            // common occuring, we don't want the SplashViewModel to have to depend on the 
            // full IUnityContainer, but merely have a property of type ISystemSettings.
            this.systemSettings = InstanceManager.Container.Resolve<ISystemSettings>();

            this.deviceRunner = runner;

            this.rescanCmd = new RelayCommand(this.DoRescanCommand);
            // Next can run only while AnyDevice is true, that is, after a scan has listed at least
            // one device.
            this.nextCmd = new RelayCommand(this.ShowUserValidation, () => this.AnyDevice);
            this.demoCmd = new RelayCommand(this.IntoDemoMode);

            this.descriptors = new ObservableCollection<DeviceDescriptor>();
            this.selectedIndex = 0;
            this.DoRescanCommand();
            _ = this.CheckUpdate();
        }

        #endregion

        #region Public Events

        /// <summary>
        /// StartWork raises this once the configurator window is shown, and checks it for null
        /// first, so having no subscriber is allowed.
        /// </summary>
        public event Action HideWindow;

        #endregion

        #region Public Properties

        public ICommand NextCommand
        {
            get
            {
                return this.nextCmd;
            }
        }

        public ICommand DemoCommand
        {
            get
            {
                return this.demoCmd;
            }
        }

        public ICommand RescanCommand
        {
            get
            {
                return this.rescanCmd;
            }
        }

        [Localizable(false)]
        public int SelectedIndex
        {
            get
            {
                return this.selectedIndex;
            }
            set
            {
                this.selectedIndex = value;
                this.RaisePropertyChanged("SelectedIndex");
                // BoardName is read from the descriptor at this index, so its binding has to be
                // refreshed whenever the index changes.
                this.RaisePropertyChanged("BoardName");
            }
        }

        public string BoardName
        {
            get
            {
                // With no devices the board name is empty. Otherwise the index is used as is, so
                // it must stay within 0..Count-1; DoRescanCommand resets it to 0 after every scan.
                if (this.descriptors.Count > 0)
                {
                    return this.descriptors[this.SelectedIndex].BoardName;
                }

                return "";
            }
        }

        [Localizable(false)]
        public IEnumerable<DeviceDescriptor> Descriptors
        {
            get
            {
                return this.descriptors;
            }
        }

        public bool AnyDevice
        {
            get
            {
                return this.DeviceCount > 0;
            }
        }

        public int DeviceCount
        {
            get
            {
                return this.descriptors.Count;
            }
        }

        public Brush FoundBackground
        {
            get
            {
                // Red when the scan found nothing, dark green when it found one or more devices.
                if (this.DeviceCount == 0)
                {
                    return Brushes.Red;
                }

                if (this.DeviceCount > 0)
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
                if (this.DeviceCount == 0)
                {
                    return Resources.Splash_DeviceNotFoundMessage;
                }

                // The device count is passed as the only format argument to the resource string.
                return string.Format(Resources.Splash_DeviceFound, this.DeviceCount);
            }
        }

        #endregion

        #region Methods

        #region Private Methods

        /// <summary>
        /// Rebuilds the list from a fresh FindDevice call instead of merging, so devices that are
        /// no longer reported disappear. The index goes back to 0 so that BoardName points at the
        /// first entry. The derived properties are raised by name because they are computed from
        /// the collection and have no setters of their own.
        /// </summary>
        private void DoRescanCommand()
        {
            this.descriptors.Clear();
            var descriptors1 = this.deviceRunner.FindDevice();
            foreach (var descriptor in descriptors1)
            {
                this.descriptors.Add(descriptor);
            }

            this.SelectedIndex = 0;

            this.RaisePropertyChanged("Descriptors");
            this.RaisePropertyChanged("DeviceFound");
            this.RaisePropertyChanged("FoundBackground");
            this.RaisePropertyChanged("AnyDevice");
            this.RaisePropertyChanged("DeviceCount");
        }

        /// <summary>
        /// Checks run in order and stop at the first blocking one. First, a customer id different
        /// from the configured one. Second, missing unit settings for the device's SystemType,
        /// except that a SystemType of Byte.MaxValue is let through. A differing RTDB generation id
        /// only warns and then continues. Work starts in Board mode only after the password dialog
        /// returns true.
        /// </summary>
        private void ShowUserValidation()
        {
            var deviceToOpen = this.descriptors[this.SelectedIndex];
            if (this.systemSettings.CustomerSettings.CustomerId != deviceToOpen.CustomerId)
            {
                CustomMessageBox.Show(Resources.Splashl_WarningCastomerIdMessage, Resources.Splash_WarningMessageWindowTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            if (this.systemSettings.GetUnitSettings(deviceToOpen.SystemType) == null && deviceToOpen.SystemType != Byte.MaxValue)
            {
                CustomMessageBox.Show(string.Format(Resources.Splashl_WarningUnitdMessage, deviceToOpen.SystemType), Resources.Splash_WarningMessageWindowTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // CurrentUnit is set before the password dialog and stays set even if the user cancels
            // it.
            this.systemSettings.CurrentUnit = deviceToOpen.SystemType;

            var rtdbConstStorage = InstanceManager.Container.Resolve<RtdbConstStorage>();
            if (deviceToOpen.RtdbGenerateVersion != rtdbConstStorage.DbGenerationId)
            {
                // Format arguments, in order: the application version, the device firmware
                // version, the local generation id and the device's generation id.
                CustomMessageBox.Show(string.Format(Resources.Splashl_WarningRtdbIdMessage, Assembly.GetExecutingAssembly().GetName().Version, deviceToOpen.FirmwareVersion, rtdbConstStorage.DbGenerationId, deviceToOpen.RtdbGenerateVersion),
                    Resources.Splash_WarningMessageWindowTitle,
                    MessageBoxButton.OK,
                    MessageBoxImage.Warning);
            }

            var form = new PasswordWindow();
            var vm = InstanceManager.Container.Resolve<IPasswordViewModel>();
            form.SetViewModel(vm);
            // ShowDialog is modal and returns null, false or true; only true lets the device open.
            bool? isDiaResult = form.ShowDialog();

            if (isDiaResult != null && isDiaResult.Value)
            {
                var acc = vm.GetAccont();
                this.StartWork(AppWorkMode.Board, acc, deviceToOpen);
            }
        }

        /// <summary>
        /// Binds the view model to the configurator view and initialises the controller with the
        /// mode, the account and the device, which is null in demo mode. The account's role is
        /// given to the policeman before the window is shown. The splash is then hidden through
        /// HideWindow, after that Raid runs, and in demo mode the board-not-found event is
        /// published last through the notifier.
        /// </summary>
        private void StartWork(AppWorkMode workMode, Account curAccount, DeviceDescriptor devdescriptor)
        {
            var configForm = InstanceManager.Container.Resolve<IConfiguratorView>();
            var vm = InstanceManager.Container.Resolve<IConfiguratorViewModel>();
            configForm.SetViewModel(vm);
            var generalController = InstanceManager.Container.Resolve<GeneralController>();
            generalController.Init(workMode, curAccount, devdescriptor);
            var policeman = InstanceManager.Container.Resolve<IPoliceman>();
            policeman.SetRole(curAccount.Role);
            configForm.Show();
            // splash window close
            if (this.HideWindow != null)
            {
                this.HideWindow();
            }

            policeman.Raid();

            if (workMode == AppWorkMode.Demo)
            {
                InstanceManager.Container.Resolve<INotifier>().Notify(ApplicationEventTypes.WTCBoardNotFound, new InformedEventArgs());
            }
        }

        /// <summary>
        /// Follows the same password flow as Board mode but skips every device check.
        /// IsDemoSettings is set true before StartWork runs, and StartWork receives no device
        /// descriptor.
        /// </summary>
        private void IntoDemoMode()
        {
            var form = new PasswordWindow();
            var vm = InstanceManager.Container.Resolve<IPasswordViewModel>();
            form.SetViewModel(vm);
            bool? isDiaResult = form.ShowDialog();

            if (isDiaResult != null && isDiaResult.Value)
            {
                this.systemSettings.IsDemoSettings = true;
                var acc = vm.GetAccont();
                this.StartWork(AppWorkMode.Demo, acc, null);
            }
        }

        #endregion

        /// <summary>
        /// Handler for a ComboBox whose items are culture names; picking the saved culture does
        /// nothing. Otherwise the thread's UI culture is switched first, so the restart prompt is
        /// read from resources in the chosen language. OK saves the setting, starts a new instance
        /// through the Windows Forms Application.Restart and shuts this one down. Cancel leaves the
        /// saved setting unchanged, while the thread keeps the new UI culture.
        /// </summary>
        public void Combo_SelectedLanguage(object sender, SelectionChangedEventArgs args)
        {
            var selectedLang = (sender as ComboBox).SelectedItem as string;

            if (selectedLang != Settings.Default.UICulture)
            {
                this.curLang = Settings.Default.UICulture;
                this.newLang = selectedLang;
                Thread.CurrentThread.CurrentUICulture = new CultureInfo(this.newLang);
                if (CustomMessageBox.Show(Resources.Main_RestartApplicationMessage, Resources.Main_RestartApplicationMessageTitle, MessageBoxButton.OKCancel, MessageBoxImage.Asterisk)
                    == MessageBoxResult.OK)
                {
                    Settings.Default.UICulture = selectedLang;
                    Settings.Default.Save();
                    System.Windows.Forms.Application.Restart();
                    Application.Current.Shutdown();
                }
            }
        }
        /// <summary>
        /// Same flow as Combo_SelectedLanguage, for bindings that pass a ComboBoxItem whose Tag
        /// holds the culture name. The property has no getter, so the view can only write it.
        /// </summary>
        public ComboBoxItem SelectedLanguage
        {
            set
            {
                var selectedLang = value.Tag.ToString();

                if (selectedLang != Settings.Default.UICulture)
                {
                    this.curLang = Settings.Default.UICulture;
                    this.newLang = selectedLang;

                    Thread.CurrentThread.CurrentUICulture = new CultureInfo(this.newLang);
                    if (CustomMessageBox.Show(Resources.Main_RestartApplicationMessage, Resources.Main_RestartApplicationMessageTitle, MessageBoxButton.OKCancel, MessageBoxImage.Asterisk)
                        == MessageBoxResult.OK)
                    {
                        Settings.Default.UICulture = selectedLang;
                        Settings.Default.Save();
                        System.Windows.Forms.Application.Restart();
                        Application.Current.Shutdown();
                    }
                }
            }
        }

        /// <summary>
        /// Shows the restart notice in newLang, switches the thread back to curLang and then
        /// restarts. It does not save the culture setting itself.
        /// </summary>
        private void LanguageChangedNew(string curLang, string newLang)
        {
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(newLang);
            CustomMessageBox.Show(Resources.Main_RestartApplicationMessage, Resources.Main_RestartApplicationMessageTitle, MessageBoxButton.OK, MessageBoxImage.Asterisk);
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(curLang);
            System.Windows.Forms.Application.Restart();
            Application.Current.Shutdown();
        }

        #region Load Update

        private async Task CheckUpdate()
        {
            string version = "";
            if (Settings.Default.LastDateCheckUpdtate == 0)
            {
                Settings.Default.LastDateCheckUpdtate = DateTimeConverter.ConvertToUnixTimestamp(DateTime.Now);
                Settings.Default.Save();
            }

            try
            {
                var cookieContainer = new CookieContainer();
                var request = WebRequest.CreateHttp("https://updates.example/support");
                request.Method = "GET";
                request.KeepAlive = true;
                request.CookieContainer = cookieContainer;
                request.Timeout = 5000;
                request.UserAgent = "Mozilla/5.0 (Windows NT 10.0; Win64; x64; rv:89.0) Gecko/20100101 Firefox/89.0";
                request.Host = "updates.example";

                byte[] response;
                // The default buffer is 1 MiB, replaced by one of exactly ContentLength bytes when
                // the server reports a positive length. The buffer only stages chunks while the
                // MemoryStream collects the whole body, so a body longer than the buffer is still
                // read in full.
                byte[] content = new byte[1048576];
                using (WebResponse webResponse = request.GetResponse())
                {
                    using (Stream str = webResponse.GetResponseStream())
                    {
                        if (webResponse.ContentLength > 0)
                        {
                            content = new byte[webResponse.ContentLength];
                        }

                        using (MemoryStream mStream = new MemoryStream())
                        {
                            int len = 0;
                            // Read returns 0 only at the end of the stream; the last zero-length
                            // Write adds nothing.
                            do
                            {
                                len = str.Read(content, 0, content.Length);
                                mStream.Write(content, 0, len);
                            }
                            while (len != 0);

                            response = mStream.ToArray();
                        }
                    }
                }

                version = Encoding.UTF8.GetString(response, 0, response.Length);
                // An empty body skips the comparison and leaves the stored check time unchanged.
                if (version.Length > 0)
                {
                    // If nothing matches, the Version constructor throws and the outer catch takes
                    // the exception, so the stored check time is not refreshed either.
                    Match vers = Regex.Match(version, @"(\d{1,5}\.\d{1,5}\.\d{1,5}\.\d+)+");
                    Version newVer = new Version(vers.Value);
                    Version curVer = Assembly.GetExecutingAssembly().GetName().Version;
                    string curDir = AppDomain.CurrentDomain.BaseDirectory;
                    if (newVer.CompareTo(curVer) > 0)
                    {
                        if (CustomMessageBox.ShowYesNo(Resources.Update_MessageText, Resources.Update_MessageCaption, Resources.Update_ButtonYes, Resources.Update_ButtonNo)
                            == MessageBoxResult.Yes)
                        {
                            try
                            {
                                // The update panel is shown before the download starts.
                                // DownloadNewVersion only starts the transfer, so this await
                                // finishes at once, and completion is handled by
                                // wc_DownloadFileCompleted.
                                this.ShowUpdate = Visibility.Visible;
                                this.Status = "Downloading... ";
                                await this.DownloadNewVersion(vers.Value);
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }

                    // Refreshed after every successfully parsed response, whether or not an update
                    // was offered or accepted.
                    Settings.Default.LastDateCheckUpdtate = DateTimeConverter.ConvertToUnixTimestamp(DateTime.Now);
                    Settings.Default.Save();
                }
            }
            catch (Exception)
            {
            }

            // Shows the reminder when the time since the last successful check is at least 2592000
            // in the converter's timestamp units. After a successful check the difference is near
            // zero, so this happens only while checks keep failing or returning empty bodies.
            if (DateTimeConverter.ConvertToUnixTimestamp(DateTime.Now) - Settings.Default.LastDateCheckUpdtate >= 2592000)
            {
                CustomMessageBox.ShowOK(Resources.Update_MessageText2, Resources.Update_MessageCaption2, "OK");
            }
        }

        #region  DownloadNewVersion

        /// <summary>
        /// Starts an asynchronous download of the installer archive named with the given version
        /// string. The archive goes to a fixed file under the user's application-data folder, and
        /// the method returns straight away. Progress and completion arrive through the two
        /// handlers, and only exceptions thrown while starting the download reach this catch.
        /// </summary>
        public async Task DownloadNewVersion(string ver)
        {
            using (WebClient wc = new WebClient())
            {
                wc.DownloadProgressChanged += this.wc_DownloadProgressChanged;
                wc.DownloadFileCompleted += this.wc_DownloadFileCompleted;
                try
                {
                    wc.DownloadFileAsync(new Uri("https://updates.example/Files/Files/Software/EvdaNo/EvdaNo.Setup." + ver + ".zip"), Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Zalbelix\\EvdaNo.Setup.zip");
                }
                catch (Exception)
                {
                    this.downloaderror = true;
                    MessageBox.Show("Update failed. Download failed. We recommend that you update manually.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
            }
        }

        #region Download Progress Bar

        /// <summary>
        /// WebClient reports ProgressPercentage as 0..100, and it goes straight to the bound
        /// ProgresValue.
        /// </summary>
        void wc_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            ProgresValue = e.ProgressPercentage;
        }

        /// <summary>
        /// After a one-second pause, unpacks the archive into the same application-data folder,
        /// then starts setup.exe from there and shuts the application down. If unpacking fails, an
        /// error is shown and the installer is never started. If starting the installer fails, a
        /// different error is shown and the application keeps running.
        /// </summary>
        async void wc_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            await Task.Delay(1000);
            string appData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            string zalbelixDir = appData + "\\" + "Zalbelix";
            try
            {
                // Progress is forced to 100 and the bar collapsed while the status text switches
                // to unpacking.
                ProgresValue = 100;
                ShowProgresValue = Visibility.Collapsed;
                Status = Resources.Update_Unpacking;
                Unzip unzip = new Unzip(zalbelixDir + "\\EvdaNo.Setup.zip");
                unzip.ExtractToDirectory(zalbelixDir);
                await Task.Delay(1000);
            }
            catch (Exception)
            {
                MessageBox.Show(Resources.Update_UnpackFailed, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            try
            {
                Status = Resources.Update_RunInstaller;
                await Task.Delay(1000);
                ProcessStartInfo pInfo = new ProcessStartInfo();
                pInfo.CreateNoWindow = false;
                // With UseShellExecute false, setup.exe is started directly as a process rather
                // than through the shell.
                pInfo.UseShellExecute = false;
                string cmdArgs = "";
                pInfo.Arguments = cmdArgs;
                pInfo.FileName = zalbelixDir + "\\setup.exe";
                Process.Start(pInfo);
                // Shutdown has to run on the dispatcher's thread; Invoke marshals it there and
                // waits for it.
                Application.Current.Dispatcher.Invoke((Action)(() =>
                {
                    System.Windows.Application.Current.Shutdown();
                }));
            }
            catch (Exception)
            {
                MessageBox.Show(Resources.Update_RunFailed, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        #endregion
        #endregion
        #endregion

        #endregion

        private readonly ICommand nextCmd;

        private readonly ICommand demoCmd;

        private readonly IDeviceRunner deviceRunner;

        /// <summary>
        /// Exposed to the view through Descriptors; SelectedIndex and ShowUserValidation index into
        /// it.
        /// </summary>
        private readonly ObservableCollection<DeviceDescriptor> descriptors;

        private int selectedIndex;

        private readonly ICommand rescanCmd;

        /// <summary>
        /// Resolved from the container in the constructor; supplies the customer id, unit settings,
        /// current unit and demo flag.
        /// </summary>
        private readonly ISystemSettings systemSettings;

        private string curLang = "";
        private string newLang = "";

        /// <summary>
        /// True if programm can't download the new version
        /// </summary>
        private bool downloaderror;

        private int progresValue;

        public int ProgresValue
        {
            get { return progresValue; }
            set
            {
                progresValue = value;
                this.RaisePropertyChanged("ProgresValue");
            }
        }

        private string status = "";

        public string Status
        {
            get { return status; }
            set
            {
                status = value;
                this.RaisePropertyChanged("Status");
            }
        }

        /// <summary>
        /// Both visibility flags start Hidden. ShowUpdate becomes Visible when a download is
        /// accepted, and ShowProgresValue is collapsed when unpacking starts.
        /// </summary>
        private Visibility showprogresValue = Visibility.Hidden;

        public Visibility ShowProgresValue
        {
            get { return showprogresValue; }
            set
            {
                showprogresValue = value;
                this.RaisePropertyChanged("ShowProgresValue");
            }
        }

        private Visibility showupdate = Visibility.Hidden;

        public Visibility ShowUpdate
        {
            get { return showupdate; }
            set
            {
                showupdate = value;
                this.RaisePropertyChanged("ShowUpdate");
            }
        }
    }
}
