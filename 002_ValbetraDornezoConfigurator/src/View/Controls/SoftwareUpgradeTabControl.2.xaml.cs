/*
 * Runs a firmware upgrade of the connected board from the UI. The update button marks the view
 * model busy and starts a BackgroundWorker, which exports the installer; CopyBinary then guides
 * the user through restarting the board into USB mode, waits for a small removable drive, clears
 * it, copies the firmware file as mcu.bin, waits for the drive to vanish and counts down 60
 * seconds. On success the worker waits for the board to reconnect, resets it to defaults and
 * imports the installer back, and the completion handler reports the result and resets the view
 * model's update state.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Valbetra.Dornezo.Configurator.Helpers;
using Valbetra.Dornezo.Configurator.Properties;
using Valbetra.Dornezo.Configurator.ViewModels;
namespace Valbetra.Dornezo.Configurator.View.Controls
{
    /// <summary>
    /// Interaction logic for SoftwareUpgradeTabControl.xaml
    /// </summary>
    public partial class SoftwareUpgradeTabControl : UserControl
    {
        /// <summary>
        /// Created once and reused for every upgrade; RunWorkerAsync requires it to be idle when
        /// the button is clicked.
        /// </summary>
        private BackgroundWorker updaterworker;
        /// <summary>
        /// Captured at click time and then read by the worker thread and the completion handler;
        /// null until the first click.
        /// </summary>
        private SoftwareUpgradeViewModel suvm;
        private Messages restartapp;
        /// <summary>
        /// Written by the worker from CopyBinary's result and read by the completion handler to
        /// choose the success or error message.
        /// </summary>
        private bool ResultUpadte;
        #region Property
        /// <summary>
        /// Win32 call behind GetVolumeSerial; only the serial number output is requested there,
        /// with both name buffers passed as null and size 0.
        /// </summary>
        [DllImport("Kernel32.dll", SetLastError = true)]
        private static extern bool GetVolumeInformation(string vol, StringBuilder name, int nameSize, out uint serialNum,
                                                    out uint maxNameLen, out uint flags, StringBuilder fileSysName,
                                                    int fileSysNameSize);
       
        #endregion
        public SoftwareUpgradeTabControl()
        {
            InitializeComponent();
            updaterworker = new BackgroundWorker();
            updaterworker.RunWorkerCompleted +=
                new RunWorkerCompletedEventHandler(MainworkerRunWorkerCompleted);
            updaterworker.DoWork += MainworkerDoWork;
           
            restartapp = new Messages(null);
        }
      

        /// <summary>
        /// Expects the data context to be a SoftwareUpgradeViewModel; UpdateChanging(true) runs on
        /// the UI thread before the worker starts.
        /// </summary>
        private void Updtate_Click(object sender, RoutedEventArgs e)
        {
            suvm = DataContext as SoftwareUpgradeViewModel;
            suvm.UpdateChanging(true);
            updaterworker.RunWorkerAsync();
        }
        /// <summary>
        /// Runs on the worker thread, so the MessageBox prompts in CopyBinary and all view model
        /// calls here happen off the UI thread.
        /// </summary>
        private void MainworkerDoWork(object sender, DoWorkEventArgs e)
        {
            if (suvm != null)
            {
                suvm.IsUpdate = false;
                suvm.UpdateStatus = "";
                //1. Upload installer to computer
                suvm.ExportInstallerFull();
                //2. Update to board
                ResultUpadte = CopyBinary();
                // Steps 3 to 5 run only if the firmware copy completed; otherwise the worker ends
                // right after the export.
                if (ResultUpadte)
                {
                    //3. Wait board install update
                    do
                    {
                        Thread.Sleep(1000);
                    }
                    while (!suvm.IsConnected);
                    //4 Set board to default
                    suvm.SetDefault();
                    Thread.Sleep(1000);
                    //5 Download installer to board
                    suvm.ImportInstallerFull();
                    Thread.Sleep(1000);
                }
            }
        }
       

        /// <summary>
        /// Runs on the UI thread; e.Error is set when the worker threw, which also selects the
        /// error message. The calls after the message box run whatever the outcome: an empty record
        /// is added, the firmware version is zeroed and updating is enabled again.
        /// </summary>
        private void MainworkerRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (ResultUpadte && e.Error == null)
            {
                MessageBox.Show(Properties.Resources.UpdateFW_UpdateOK, Properties.Resources.UpdateFW_Title);
            }
            else
            {
                MessageBox.Show(Properties.Resources.UpdateFW_UpdateError, Properties.Resources.UpdateFW_Title);
            }
            suvm.AddRecord("");
            suvm.UintFirmwareVersion = 0;
            suvm.IsUpdate = true;
            suvm.UpdateChanging(false);
        }
       
        /// <summary>
        /// Repeats the whole prompt cycle until it succeeds: each pass asks for USB mode, waits up
        /// to 140 s for the drive, copies the firmware and waits up to 80 s for the drive to go
        /// away. If the drive never appears or is still present after 80 s, the prompts start
        /// again. Any exception ends the method with false.
        /// </summary>
        public bool CopyBinary()
        {
            bool bret = false;
            try
            {
                DriveInfo Drive;
                while (true)
                {
                    suvm.AddRecord(Properties.Resources.UpdateFW_Step_GoTOFlas);
                    MessageBox.Show(Properties.Resources.UpdateFW_RestartToUSBMode, Properties.Resources.UpdateFW_Title);

                    Drive = WaitDrive(true);
                    if (Drive != null)
                    {
                        suvm.PathToDisk = Drive.Name;
                        suvm.AddRecord(string.Format(Properties.Resources.UpdateFW_Step_DriveFound, Drive.Name));
                        DeleteAllFiles();
                        suvm.AddRecord(Properties.Resources.UpdateFW_Step_CopyFW);
                        // Drive.Name is a root such as "E:\", so the target becomes "E:\mcu.bin";
                        // an existing file of that name is overwritten.
                        File.Copy(suvm.FWFilePath, suvm.PathToDisk + "mcu.bin", true);
                        suvm.AddRecord(Properties.Resources.UpdateFW_Step_CopiedFW);
                        Thread.Sleep(5000);
                        MessageBox.Show(Properties.Resources.UpdateFW_DisconnectAndRestart, Properties.Resources.UpdateFW_Title, MessageBoxButton.OK);

                        Drive = null;

                        Drive = WaitDriveOff(true);
                        if (Drive == null)
                        {
                            break;
                        }
                    }
                }
                // Runs for i = 60 down to 0, which is 61 records about one second apart, before
                // asking the user to reconnect USB.
                for (int i = 60; i >= 0; i--)
                {
                    suvm.AddRecord(string.Format(Properties.Resources.UpdateFW_Step_Wait, i));
                    Thread.Sleep(1000);
                }
                
                Drive = null;
                MessageBox.Show(Properties.Resources.UpdateFW_ConnectUSB, Properties.Resources.UpdateFW_Title);
                bret = true;
            }
            catch (Exception)
            {
            }
           
            return bret;
        }
        /// <summary>
        /// Polls GetDrive about once a second and, once a drive is found, waits 3 s more before
        /// returning it. With bNeedTimeOut true it gives up after at least 140 000 ms and returns
        /// null; with false it keeps polling until a drive appears. An exception returns whatever
        /// was found so far.
        /// </summary>
        private DriveInfo WaitDrive(bool bNeedTimeOut)
        {

            int maxtime = 140 * 1000;
            System.Diagnostics.Stopwatch stopwatch = new System.Diagnostics.Stopwatch();
            DriveInfo d = null;
            stopwatch.Start();
            try
            {
                do
                {
                    d = GetDrive();
                    if (d != null)
                    {
                        Thread.Sleep(3000);
                        suvm.AddRecord(
                            string.Format(
                                Properties.Resources.UpdateFW_Step_DriveFound,
                                ""));
                        break;
                    }
                    Thread.Sleep(1000);
                    suvm.AddRecord(Properties.Resources.UpdateFW_Step_DriveWaiting);
                    if (stopwatch.ElapsedMilliseconds >= maxtime)
                    {
                        if (bNeedTimeOut)
                        {
                            suvm.AddRecord(Properties.Resources.UpdateFW_Step_DriveError);
                            break;
                        }
                    }
                } while (d == null);
            }
            catch (Exception)
            {
            }
            return d;
        }
        /// <summary>
        /// Returns null as soon as no matching drive is present; with bNeedTimeOut true it stops
        /// after at least 80 000 ms and returns the drive that is still there.
        /// </summary>
        private DriveInfo WaitDriveOff(bool bNeedTimeOut)
        {

            int maxtime = 80 * 1000;
            System.Diagnostics.Stopwatch stopwatch = new System.Diagnostics.Stopwatch();
            DriveInfo d = null;
            stopwatch.Start();
            try
            {
                do
                {
                    d = GetDrive();
                    if (d == null)
                    {
                        break;
                    }
                    Thread.Sleep(1000);
                    if (stopwatch.ElapsedMilliseconds >= maxtime)
                    {
                        if (bNeedTimeOut)
                        {
                            break;
                        }
                    }
                } while (d != null);
            }
            catch (Exception)
            {
            }
            return d;
        }
        /// <summary>
        /// Picks the first drive that is removable, ready and smaller than 1 000 000 bytes, so a 1
        /// MB or larger USB stick is not chosen. TotalSize is read first, and a drive that throws
        /// on any of these checks, such as one that is not ready, is passed over.
        /// </summary>
        private DriveInfo GetDrive()
        {
            DriveInfo drive = null;
            foreach (DriveInfo d in System.IO.DriveInfo.GetDrives())
            {
                try
                {
                    if (d.TotalSize < 1000000L && d.IsReady && d.DriveType == DriveType.Removable)
                    {
                        drive = d;
                        GetVolumeSerial(d.Name);
                        break;
                    }
                }
                catch (Exception)
                {
                }
            }
            return drive;
        }
        /// <summary>
        /// Takes a root path such as "E:\" and returns the volume serial number from
        /// GetVolumeInformation.
        /// </summary>
        public static uint GetVolumeSerial(string strDriveLetter)
        {
            uint serialNum;
            uint maxNameLen;
            uint flags;

            GetVolumeInformation(
                    strDriveLetter, null, 0, out serialNum, out maxNameLen, out flags, null, 0);
            return serialNum;
        }
        /// <summary>
        /// Deletes only the files in the drive's root folder, not subfolders; returns false if any
        /// deletion throws, leaving the remaining files in place.
        /// </summary>
        private bool DeleteAllFiles()
        {
            bool bret = true;
            var dirInfo = new DirectoryInfo(suvm.PathToDisk);
            try
            {
                foreach (var file in dirInfo.GetFiles())
                {
                    file.Delete();
                }
            }
            catch (Exception)
            {
                bret = false;
            }
            return bret;
        }
        
    }
}
