/*
 * Runs a firmware update of a connected unit as a sequence of on-screen steps, with a background
 * worker doing the work and a one-second UI timer pacing each step. The click handler takes the
 * view model from DataContext, shows the step list and starts the worker. The worker calls
 * ExportInstallerFull(false), waits for a small removable drive, deletes the files in its root,
 * copies the firmware file there as mcu.bin, and waits for the drive to disappear and the unit to
 * reconnect. It then reloads defaults, calls ExportInstallerFull(true) and compares values.
 * SetStepView marks the rows, sets CountDown and starts the timer; TimerTick clears WaitNextStep
 * at zero, and the worker polls that flag in 500 ms sleeps before moving on.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Threading;
using Valbetra.Dornezo.Configurator.Properties;
using Valbetra.Dornezo.Configurator.ViewModels;
using MessageBox = System.Windows.MessageBox;
using UserControl = System.Windows.Controls.UserControl;
using Timer = System.Windows.Forms.Timer;

namespace Valbetra.Dornezo.Configurator.View.Controls
{
    /// <summary>
    ///     Interaction logic for SoftwareUpgradeTabControl.xaml
    /// </summary>
    public partial class SoftwareUpgradeTabControl : UserControl
    {
        /// <summary>
        /// WinForms timer created on the UI thread in the constructor, so TimerTick runs there and
        /// can touch the step controls directly.
        /// </summary>
        private readonly Timer timer;
        private readonly BackgroundWorker updaterworker;
        /// <summary>
        /// Holds the CopyBinary result, which is then replaced by CompareValuew's result; the
        /// completion handler reads it to choose the success or error message.
        /// </summary>
        private bool ResultUpadte;
        /// <summary>
        /// Handshake between threads: SetStepView sets it to true for timed steps, TimerTick clears
        /// it when CountDown reaches zero, and the worker loops sleep 500 ms until it is false.
        /// </summary>
        private bool WaitNextStep;
        /// <summary>
        /// Step last passed to SetStepView; TimerTick uses it to pick which row's text to animate
        /// and finish.
        /// </summary>
        private FirmwareUpdateSteps currentstep;

        /// <summary>
        /// Ticks left in the current step, one per second; 6000 is used for steps that end on an
        /// external event, not on the count.
        /// </summary>
        private int CountDown = 5;
        private Messages restartapp;
        /// <summary>
        /// Set from DataContext in Updtate_Click; the worker and completion handler use it without
        /// reading DataContext again.
        /// </summary>
        private SoftwareUpgradeViewModel suvm;

        public SoftwareUpgradeTabControl()
        {
            InitializeComponent();
            // The worker runs the whole update off the UI thread; started from the UI thread, its
            // completion handler runs back on the UI thread.
            updaterworker = new BackgroundWorker();
            updaterworker.RunWorkerCompleted += MainworkerRunWorkerCompleted;
            updaterworker.DoWork += MainworkerDoWork;
            restartapp = new Messages(null);

            // Initial row texts; TimerTick later overwrites them with countdown and finished
            // texts.
            FwEnter.ViewModel.Message = Properties.Resources.FirmwareUpdate_Step_Enter;
            FwTimerSaveRtdb.ViewModel.Message = Properties.Resources.FirmwareUpdate_Step_SaveRTDB;
            FwRestartToUsb.ViewModel.Message = ResourcesUniq.FirmwareUpdate_Step_RestartToUsb;
            FwTimerClean.ViewModel.Message = Properties.Resources.FirmwareUpdate_Step_Clean;
            FwTimerCopy.ViewModel.Message = Properties.Resources.FirmwareUpdate_Step_Copy;
            FwDisconnectUsb.ViewModel.Message = Properties.Resources.FirmwareUpdate_Step_DisconnectUSB;
            FwPowerUnitOff.ViewModel.Message = ResourcesUniq.FirmwareUpdate_Step_PowerUnitOff;
            FwTimerWaitUpdate.ViewModel.Message = Properties.Resources.FirmwareUpdate_Step_Update;
            FwConnectUsb.ViewModel.Message = Properties.Resources.FirmwareUpdate_Step_ConnectUSB;
            FwTimerLoadRtdb.ViewModel.Message = Properties.Resources.FirmwareUpdate_Step_LoadRTDB;
            FwFinish.ViewModel.Message = Properties.Resources.FirmwareUpdate_Step_Finish;
            

            // One tick per second, so each CountDown value is a number of seconds.
            timer = new Timer {Interval = 1000};
            timer.Tick += TimerTick;
        }

        
        

        /// <summary>
        /// Win32 volume query; only the serial number output is used here.
        /// </summary>
        [DllImport("Kernel32.dll", SetLastError = true)]
        private static extern bool GetVolumeInformation(string vol, StringBuilder name, int nameSize, out uint serialNum, out uint maxNameLen, out uint flags, StringBuilder fileSysName, int fileSysNameSize);

        /// <summary>
        /// Returns the serial number reported for the given root path; the success flag from the
        /// call is not checked.
        /// </summary>
        public static uint GetVolumeSerial(string strDriveLetter)
        {
            uint serNum;
            uint maxCompLen;
            uint vols;
            var success = GetVolumeInformation(strDriveLetter, null, 0, out serNum, out maxCompLen, out vols, null, 0);
            return serNum;
        }

        /// <summary>
        /// Runs the drive part of the update and returns true only if it reaches the ConnectUSB
        /// step without an exception; any exception ends in the catch, which stops the timer and
        /// returns false.
        /// </summary>
        private bool CopyBinary()
        {
            bool result = false;
            try
            {
                DriveInfo repl;
                // Repeats from the Restart step whenever WaitDrive times out and returns null, so
                // the method keeps waiting until a drive shows up.
                while (true)
                {
                    suvm.AddRecord(Properties.Resources.UpdateFW_Step_GoTOFlas);
                    this.Dispatcher.Invoke(DispatcherPriority.Render, new Action(() => SetStepView(FirmwareUpdateSteps.Restart)));
                    repl = WaitDrive();
                    
                    if (repl != null)
                    {
                        suvm.PathToDisk = repl.Name;
                        suvm.AddRecord(string.Format(Properties.Resources.UpdateFW_Step_DriveFound, repl.Name));
                        this.Dispatcher.Invoke(DispatcherPriority.Render, new Action(() => { FwRestartToUsb.ViewModel.Message = Properties.Resources.FirmwareUpdate_Step_RestartedToUsb; }));
                        // The Restart step was started with CountDown 6000, so it would not end by
                        // itself; finding the drive ends it here.
                        timer.Stop();
                        WaitNextStep = false;
                        Thread.Sleep(500);
                        this.Dispatcher.Invoke(DispatcherPriority.Render, new Action(() => SetStepView(FirmwareUpdateSteps.Clean)));
                        // The result is ignored, so a failed delete still goes on to the copy.
                        DeleteAllFiles();

                        // Waits for the 5-second Clean countdown that SetStepView started.
                        while (WaitNextStep)
                            Thread.Sleep(500);
                        this.Dispatcher.Invoke(DispatcherPriority.Render, new Action(() => SetStepView(FirmwareUpdateSteps.Copy)));
                        suvm.AddRecord(ResourcesUniq.UpdateFW_Step_CopyFW);
                        // Overwrites any mcu.bin already in the drive root.
                        File.Copy(suvm.FWFilePath, suvm.PathToDisk + "mcu.bin", true);
                        suvm.AddRecord(ResourcesUniq.UpdateFW_Step_CopiedFW);

                        // Combined with the wait below, the step lasts at least 5 s and until the
                        // 20-second Copy countdown ends, whichever is later.
                        Thread.Sleep(5000);
                        while (WaitNextStep)
                            Thread.Sleep(500);

                        this.Dispatcher.Invoke(DispatcherPriority.Render, new Action(() => SetStepView(FirmwareUpdateSteps.DisconnectUSB)));

                        repl = null;
                        // WaitDriveOff returns null once the drive is gone, which makes the break
                        // below leave the loop after the power-off prompt.
                        repl = WaitDriveOff();

                        this.Dispatcher.Invoke(DispatcherPriority.Render, new Action(() => { FwDisconnectUsb.ViewModel.Message = Properties.Resources.FirmwareUpdate_Step_DisconnectedUSB; }));
                        this.Dispatcher.Invoke(DispatcherPriority.Render, new Action(() => SetStepView(FirmwareUpdateSteps.PowerOff)));
                        // The message box blocks this worker thread until OK is pressed; meanwhile
                        // the 2-tick PowerOff countdown runs on the UI thread.
                        System.Windows.Forms.MessageBox.Show(new Form {TopMost = true}, ResourcesUniq.FirmwareUpdate_Message_AfterPowerOn, Properties.Resources.FirmwareUpdate_Message_Title_AfterPowerOn, MessageBoxButtons.OK);
                        while (WaitNextStep)
                            Thread.Sleep(500);
                        if (repl == null)
                            break;
                    }
                }
                // Starts a 60-tick timer, while the loop below writes 61 log lines (60 down to 0),
                // one per second.
                this.Dispatcher.Invoke(DispatcherPriority.Render, new Action(() => SetStepView(FirmwareUpdateSteps.Updating)));
                for (int i = 60; i >= 0; i--)
                {
                    suvm.AddRecord(string.Format(Properties.Resources.UpdateFW_Step_Wait, i));
                    Thread.Sleep(1000);
                }
                while (WaitNextStep)
                    Thread.Sleep(500);
                repl = null;
                // ConnectUSB is started with CountDown 6000 and left running; MainworkerDoWork
                // ends it by setting CountDown to 0 once the unit is connected.
                this.Dispatcher.Invoke(DispatcherPriority.Render, new Action(() => SetStepView(FirmwareUpdateSteps.ConnectUSB)));
                result = true;
            }
            catch
            {
                timer.Stop();
                WaitNextStep = false;
                Thread.Sleep(500);
            }
            return result;
        }

        /// <summary>
        /// Deletes the files directly in the drive root, not subfolders, and returns false at the
        /// first failure. A null PathToDisk throws from the DirectoryInfo constructor, which is
        /// outside the try.
        /// </summary>
        private bool DeleteAllFiles()
        {
            bool result = true;
            var info = new DirectoryInfo(suvm.PathToDisk);
            try
            {
                foreach (var file in info.GetFiles())
                {
                    file.Delete();
                }
            }
            catch
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Returns the first drive that is removable, ready and under 1,000,000 bytes in total
        /// size, or null if none matches.
        /// </summary>
        private DriveInfo GetDrive()
        {
            DriveInfo result = null;
            foreach (DriveInfo d in DriveInfo.GetDrives())
            {
                try
                {
                    // TotalSize is read before IsReady; for a drive that is not ready it throws,
                    // and the catch below skips that drive.
                    if (d.TotalSize < 1000000 && d.IsReady && d.DriveType == DriveType.Removable)
                    {
                        result = d;
                        // The serial number is read but not used.
                        GetVolumeSerial(d.Name);
                        break;
                    }
                }
                catch (Exception) 
                {
                }
            }
            return result;
        }

        private void MainworkerDoWork(object sender, DoWorkEventArgs e)
        {
            // With no view model the method does nothing, and ResultUpadte keeps its earlier
            // value.
            if (suvm != null)
            {
                // SetBusy is marshalled to the UI thread, while the two property writes after it
                // run on the worker thread.
                this.Dispatcher.Invoke(DispatcherPriority.Render, new Action(() => suvm.SetBusy()));
                suvm.IsUpdate = false;
                suvm.UpdateStatus = "";

                while (WaitNextStep)
                    Thread.Sleep(500);

                this.Dispatcher.Invoke(DispatcherPriority.Render, new Action(() => SetStepView(FirmwareUpdateSteps.SaveRtdb)));


                // The SaveRtdb countdown runs during this call; the wait below makes the step last
                // at least 5 s.
                suvm.ExportInstallerFull(false);
                while (WaitNextStep)
                    Thread.Sleep(500);
                
                ResultUpadte = CopyBinary();
                
                if (ResultUpadte)
                {

                    // Polls once a second with no time limit until the view model reports a
                    // connection.
                    do
                    {
                        Thread.Sleep(1000);
                    } while (!suvm.IsConnected);
                    // The unit runs the new firmware: a full read shows its version.
                    suvm.RaiseReadRequest();
                    // Forces the running ConnectUSB countdown to end: the next tick takes
                    // CountDown from 0 to -1, sets the connected text and clears WaitNextStep; the
                    // 1100 ms sleep leaves room for that tick.
                    CountDown = 0;
                    Thread.Sleep(1100);
                    this.Dispatcher.Invoke(DispatcherPriority.Render, new Action(() => SetStepView(FirmwareUpdateSteps.LoadRtdb)));
                    // LoadRtdb was started with 60 ticks; after the 30-second sleep and the
                    // export, the wait below covers the rest of that minute.
                    suvm.SetDefault();
                    Thread.Sleep(30000);
                    suvm.ExportInstallerFull(true);
                    while (WaitNextStep)
                        Thread.Sleep(500);
                    // Overrides the CopyBinary result, so the final message reflects this
                    // comparison.
                    ResultUpadte = suvm.CompareValuew();
                    this.Dispatcher.Invoke(DispatcherPriority.Render, new Action(() => SetStepView(FirmwareUpdateSteps.Finish)));
                    // The worker returns while the 5-tick Finish countdown is still running on the
                    // timer.
                    suvm.OnCheckUpdateCommand();
                }
            }

            
        }

        /// <summary>
        /// Shows success only when ResultUpadte is true and the worker threw nothing, then resets
        /// the view model so the button and step list return to their idle state.
        /// </summary>
        private void MainworkerRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (ResultUpadte && e.Error == null)
            {
                MessageBox.Show(ResourcesUniq.UpdateFW_UpdateOK, ResourcesUniq.UpdateFW_Title);
            }
            else
            {
                FwFinish.ViewModel.Message = Properties.Resources.UpdatedUnsuccessfully;
                MessageBox.Show(Properties.Resources.UpdateFW_UpdateError, ResourcesUniq.UpdateFW_Title);
            }
            suvm.AddRecord("");
            suvm.UintFirmwareVersion = 0;
            suvm.IsUpdate = true;
            suvm.UpdateChanging(false);
            suvm.ShowSteps = false;
            this.Dispatcher.Invoke(DispatcherPriority.Render, new Action(() => suvm.ReleasyBusy()));
        }

        /// <summary>
        /// Must run on the UI thread, since it touches the step controls and the timer; worker code
        /// reaches it through Dispatcher.Invoke.
        /// </summary>
        private void SetStepView(FirmwareUpdateSteps step)
        {
            
            // Clears every row first, so each case only has to set the rows that come before the
            // new step as done and the step itself as current.
            FwEnter.ViewModel.IsCurrent = false;
            FwTimerSaveRtdb.ViewModel.IsCurrent = false;
            FwRestartToUsb.ViewModel.IsCurrent = false;
            FwTimerClean.ViewModel.IsCurrent = false;
            FwTimerCopy.ViewModel.IsCurrent = false;
            FwDisconnectUsb.ViewModel.IsCurrent = false;
            FwPowerUnitOff.ViewModel.IsCurrent = false;
            FwTimerWaitUpdate.ViewModel.IsCurrent = false;
            FwConnectUsb.ViewModel.IsCurrent = false;
            FwTimerLoadRtdb.ViewModel.IsCurrent = false;
            FwFinish.ViewModel.IsCurrent = false;
            FwEnter.ViewModel.IsDone = false;
            FwTimerSaveRtdb.ViewModel.IsDone = false;
            FwRestartToUsb.ViewModel.IsDone = false;
            FwTimerClean.ViewModel.IsDone = false;
            FwTimerCopy.ViewModel.IsDone = false;
            FwDisconnectUsb.ViewModel.IsDone = false;
            FwPowerUnitOff.ViewModel.IsDone = false;
            FwTimerWaitUpdate.ViewModel.IsDone = false;
            FwConnectUsb.ViewModel.IsDone = false;
            FwTimerLoadRtdb.ViewModel.IsDone = false;
            FwFinish.ViewModel.IsDone = false;

            
            // Defaults to waiting; only Enter and Restart clear it, so callers do not wait on
            // their timers.
            WaitNextStep = true;
            switch (step)
            {
                // Starts no timer, so the first wait in MainworkerDoWork passes at once.
                case FirmwareUpdateSteps.Enter:
                    FwEnter.ViewModel.IsCurrent = true;
                    WaitNextStep = false;
                    break;
                case FirmwareUpdateSteps.SaveRtdb:
                    FwEnter.ViewModel.IsDone = true;
                    FwTimerSaveRtdb.ViewModel.IsCurrent = true;
                    CountDown = 5;
                    timer.Start();
                    break;
                // The 6000-tick count only drives the dot animation; CopyBinary stops the timer
                // when the drive appears.
                case FirmwareUpdateSteps.Restart:
                    FwEnter.ViewModel.IsDone = true;
                    FwTimerSaveRtdb.ViewModel.IsDone = true;
                    FwRestartToUsb.ViewModel.IsCurrent = true;
                    CountDown = 6000;
                    timer.Start();
                    WaitNextStep = false;
                    break;
                case FirmwareUpdateSteps.Clean:
                    FwEnter.ViewModel.IsDone = true;
                    FwTimerSaveRtdb.ViewModel.IsDone = true;
                    FwRestartToUsb.ViewModel.IsDone = true;
                    FwTimerClean.ViewModel.IsCurrent = true;
                    CountDown = 5;
                    timer.Start();
                    break;
                case FirmwareUpdateSteps.Copy:
                    FwEnter.ViewModel.IsDone = true;
                    FwTimerSaveRtdb.ViewModel.IsDone = true;
                    FwRestartToUsb.ViewModel.IsDone = true;
                    FwTimerClean.ViewModel.IsDone = true;
                    FwTimerCopy.ViewModel.IsCurrent = true;
                    CountDown = 20;
                    timer.Start();
                    break;
                case FirmwareUpdateSteps.DisconnectUSB:
                    FwEnter.ViewModel.IsDone = true;
                    FwTimerSaveRtdb.ViewModel.IsDone = true;
                    FwRestartToUsb.ViewModel.IsDone = true;
                    FwTimerClean.ViewModel.IsDone = true;
                    FwTimerCopy.ViewModel.IsDone = true;
                    FwDisconnectUsb.ViewModel.IsCurrent = true;
                    CountDown = 6000;
                    timer.Start();
                    break;
                // With CountDown 2, TimerTick's default branch ends this step after two ticks.
                case FirmwareUpdateSteps.PowerOff:
                    FwEnter.ViewModel.IsDone = true;
                    FwTimerSaveRtdb.ViewModel.IsDone = true;
                    FwRestartToUsb.ViewModel.IsDone = true;
                    FwTimerClean.ViewModel.IsDone = true;
                    FwTimerCopy.ViewModel.IsDone = true;
                    FwDisconnectUsb.ViewModel.IsDone = true;
                    FwPowerUnitOff.ViewModel.IsCurrent = true;
                    CountDown = 2;
                    timer.Start();
                    break;
                case FirmwareUpdateSteps.Updating:
                    FwEnter.ViewModel.IsDone = true;
                    FwTimerSaveRtdb.ViewModel.IsDone = true;
                    FwRestartToUsb.ViewModel.IsDone = true;
                    FwTimerClean.ViewModel.IsDone = true;
                    FwTimerCopy.ViewModel.IsDone = true;
                    FwDisconnectUsb.ViewModel.IsDone = true;
                    FwPowerUnitOff.ViewModel.IsDone = true;
                    FwTimerWaitUpdate.ViewModel.IsCurrent = true;
                    CountDown = 60;
                    timer.Start();
                    break;
                case FirmwareUpdateSteps.ConnectUSB:
                    FwEnter.ViewModel.IsDone = true;
                    FwTimerSaveRtdb.ViewModel.IsDone = true;
                    FwRestartToUsb.ViewModel.IsDone = true;
                    FwTimerClean.ViewModel.IsDone = true;
                    FwTimerCopy.ViewModel.IsDone = true;
                    FwDisconnectUsb.ViewModel.IsDone = true;
                    FwPowerUnitOff.ViewModel.IsDone = true;
                    FwTimerWaitUpdate.ViewModel.IsDone = true;
                    FwConnectUsb.ViewModel.IsCurrent = true;
                    CountDown = 6000;
                    timer.Start();
                    break;
                case FirmwareUpdateSteps.LoadRtdb:
                    FwEnter.ViewModel.IsDone = true;
                    FwTimerSaveRtdb.ViewModel.IsDone = true;
                    FwRestartToUsb.ViewModel.IsDone = true;
                    FwTimerClean.ViewModel.IsDone = true;
                    FwTimerCopy.ViewModel.IsDone = true;
                    FwDisconnectUsb.ViewModel.IsDone = true;
                    FwPowerUnitOff.ViewModel.IsDone = true;
                    FwTimerWaitUpdate.ViewModel.IsDone = true;
                    FwConnectUsb.ViewModel.IsDone = true;
                    FwTimerLoadRtdb.ViewModel.IsCurrent = true;
                    CountDown = 60;
                    timer.Start();
                    break;
                // The Finish row has no finished text in TimerTick; its 5 ticks only end with
                // WaitNextStep cleared and the timer stopped.
                case FirmwareUpdateSteps.Finish:
                    FwEnter.ViewModel.IsDone = true;
                    FwTimerSaveRtdb.ViewModel.IsDone = true;
                    FwRestartToUsb.ViewModel.IsDone = true;
                    FwTimerClean.ViewModel.IsDone = true;
                    FwTimerCopy.ViewModel.IsDone = true;
                    FwDisconnectUsb.ViewModel.IsDone = true;
                    FwPowerUnitOff.ViewModel.IsDone = true;
                    FwTimerWaitUpdate.ViewModel.IsDone = true;
                    FwConnectUsb.ViewModel.IsDone = true;
                    FwTimerLoadRtdb.ViewModel.IsDone = true;
                    
                    FwFinish.ViewModel.IsCurrent = true;
                    CountDown = 5;
                    timer.Start();
                    break;
                // Any step value not listed above throws before currentstep is updated.
                default:
                    throw new ArgumentOutOfRangeException();
            }
            currentstep = step;
        }

        private void Stepped()
        {
            
        }

        /// <summary>
        /// Each tick decrements CountDown once and refreshes the current row; when the count
        /// reaches zero it writes the finished text, clears WaitNextStep and stops the timer.
        /// </summary>
        private void TimerTick(object sender, EventArgs e)
        {
            FirmwareUpdateSteps step = currentstep;

            switch (step)
            {
                case FirmwareUpdateSteps.SaveRtdb:
                    // Shows the decremented value: starting from 5, the texts show 4, 3, 2, 1, 0,
                    // and the fifth tick also ends the step.
                    FwTimerSaveRtdb.ViewModel.Message = string.Format(Properties.Resources.FirmwareUpdate_Step_SavingRTDB, --CountDown);
                    break;
                case FirmwareUpdateSteps.Restart:
                    // Alternates the suffix by parity: 6000 becomes 5999 and shows "..", the next
                    // tick gives 5998 and shows ".".
                    FwRestartToUsb.ViewModel.Message = ResourcesUniq.FirmwareUpdate_Step_RestartingToUsb + (((--CountDown) % 2 == 0) ? "." : "..");
                    break;
                case FirmwareUpdateSteps.Clean:
                    FwTimerClean.ViewModel.Message = string.Format(Properties.Resources.FirmwareUpdate_Step_Cleaning, --CountDown);
                    break;
                case FirmwareUpdateSteps.Copy:
                    FwTimerCopy.ViewModel.Message = string.Format(Properties.Resources.FirmwareUpdate_Step_Copying, --CountDown);
                    break;
                case FirmwareUpdateSteps.Updating:
                    FwTimerWaitUpdate.ViewModel.Message = string.Format(Properties.Resources.FirmwareUpdate_Step_Updating, --CountDown);
                    break;
                case FirmwareUpdateSteps.LoadRtdb:
                    FwTimerLoadRtdb.ViewModel.Message = string.Format(Properties.Resources.FirmwareUpdate_Step_LoadingRTDB, --CountDown);
                    break;
                case FirmwareUpdateSteps.DisconnectUSB:
                    FwDisconnectUsb.ViewModel.Message = Properties.Resources.FirmwareUpdate_Step_DisconnectingUSB + (((--CountDown) % 2 == 0) ? "." : "..");
                    break;
                case FirmwareUpdateSteps.ConnectUSB:
                    FwConnectUsb.ViewModel.Message = Properties.Resources.FirmwareUpdate_Step_ConnectingUSB + (((--CountDown) % 2 == 0) ? "." : "..");
                    break;
                // Enter, PowerOff and Finish have no countdown text and only decrement.
                default:
                    CountDown--;
                    break;
            }

            // Uses less than or equal so a count already at zero or below, as after
            // MainworkerDoWork sets it to 0, still ends the step.
            if (CountDown <= 0)
            {
                step = currentstep;

                switch (step)
                {
                    case FirmwareUpdateSteps.SaveRtdb:
                        FwTimerSaveRtdb.ViewModel.Message = Properties.Resources.FirmwareUpdate_Step_SavedRTDB;
                        break;
                    case FirmwareUpdateSteps.Restart:
                        FwRestartToUsb.ViewModel.Message = Properties.Resources.FirmwareUpdate_Step_RestartedToUsb;
                        break;
                    case FirmwareUpdateSteps.Clean:
                        FwTimerClean.ViewModel.Message = Properties.Resources.FirmwareUpdate_Step_Cleaned;
                        break;
                    case FirmwareUpdateSteps.Copy:
                        FwTimerCopy.ViewModel.Message = Properties.Resources.FirmwareUpdate_Step_Copied;
                        break;
                    case FirmwareUpdateSteps.DisconnectUSB:
                        FwDisconnectUsb.ViewModel.Message = Properties.Resources.FirmwareUpdate_Step_DisconnectedUSB;
                        break;
                    case FirmwareUpdateSteps.Updating:
                        FwTimerWaitUpdate.ViewModel.Message = Properties.Resources.FirmwareUpdate_Step_Updated;
                        break;
                    case FirmwareUpdateSteps.ConnectUSB:
                        FwConnectUsb.ViewModel.Message = Properties.Resources.FirmwareUpdate_Step_ConnectedUSB;
                        break;
                    case FirmwareUpdateSteps.LoadRtdb:
                        FwTimerLoadRtdb.ViewModel.Message = Properties.Resources.FirmwareUpdate_Step_LoadedRTDB;
                        break;
                }
                WaitNextStep = false;
                timer.Stop();

            }

        }

        private void Updtate_Click(object sender, RoutedEventArgs e)
        {
            // Assumes the DataContext is a SoftwareUpgradeViewModel; any other value leaves suvm
            // null, and the next call throws.
            suvm = DataContext as SoftwareUpgradeViewModel;
            suvm.UpdateChanging(true);
            suvm.ShowSteps = true;
            SetStepView(FirmwareUpdateSteps.Enter);
            // BackgroundWorker.RunWorkerAsync throws InvalidOperationException if the worker is
            // still busy from an earlier click.
            updaterworker.RunWorkerAsync();
        }

        /// <summary>
        /// Polls GetDrive once a second and returns the first match, or null once 140,000 ms have
        /// passed when bNeedTimeOut is true; with false it waits without limit.
        /// </summary>
        private DriveInfo WaitDrive(bool bNeedTimeOut = true)
        {
            int Timeout = 140000;
            Stopwatch stopWatch = new Stopwatch();
            DriveInfo drive = null;
            stopWatch.Start();
            try
            {
                do
                {
                    drive = GetDrive();
                    if (drive != null)
                    {
                        // Pauses 3 s after the drive is found, before returning it.
                        Thread.Sleep(3000);
                        suvm.AddRecord(string.Format(Properties.Resources.UpdateFW_Step_DriveFound,""));
                        break;
                    }
                    Thread.Sleep(1000);
                    suvm.AddRecord(Properties.Resources.UpdateFW_Step_DriveWaiting);

                    // The timeout is checked only after a failed poll, so the real wait can exceed
                    // 140 s by up to one poll and its sleep.
                    if ((stopWatch.ElapsedMilliseconds >= Timeout) && (bNeedTimeOut))
                    {
                        suvm.AddRecord(Properties.Resources.UpdateFW_Step_DriveError);
                        break;
                    }
                } while (drive == null);
                
            }
            catch
            {
            }
            return drive;
        }

        /// <summary>
        /// Polls once a second with no time limit until GetDrive finds no matching drive, then
        /// returns null; an exception from the loop returns the last drive seen instead.
        /// </summary>
        private DriveInfo WaitDriveOff()
        {
            DriveInfo drive = null;
            try
            {
                
                do
                {
                   drive = GetDrive();
                   if (drive == null)
                        break;
                   Thread.Sleep(1000);
                } while (drive != null);
               
            }
            catch
            {
            }
            return drive;
        }
    }
}
