/*
 * Loads customer settings from CustomerSettings.xml under the application's base directory and
 * per-unit settings from the "SystemSettings" folder under the user's application-data folder,
 * both during construction. Load failures are logged and shown in an error message box instead of
 * being thrown, so an instance can exist with null CustomerSettings or with few or no units.
 * GetUnitSettings picks a loaded unit by id. OpenUnitDefaultSettings pairs that unit's writable
 * parameters with their ranges. ReinitUnitsSettings reloads only the unit list.
 */
using Valbetra.Dornezo.Configurator.Properties;
using Valbetra.Dornezo.Configurator.Utils;
using Valbetra.Dornezo.Core;
using Valbetra.Dornezo.Rtdb;
using Valbetra.Dornezo.Rtdb.Models;
using Unity;
using NLog;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public class SystemSettings : ISystemSettings
    {
        private readonly XmlSettingsHandler _xmlSetHandler = new XmlSettingsHandler();

        private IList<UnitSettings> _unitsSettings;
        private string _directoryPath;
        private string _directoryCustommerSettingPath;

        public SystemSettings()
        {
            _directoryCustommerSettingPath = AppDomain.CurrentDomain.BaseDirectory + Settings.Default.SysytemSettingsRelativePath;
            _directoryPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), App.UserFolder, @"SystemSettings");
            // The list must exist before InitUnitsSettings runs, because that method adds to it.
            _unitsSettings = new List<UnitSettings>();
            InitCustomerSettings(_directoryCustommerSettingPath);
            InitUnitsSettings(_directoryPath);
        }

        public int CurrentUnit { get; set; }

        public bool IsDemoSettings { get; set; }

        public CustomerSettings CustomerSettings { get; private set; }

        public IEnumerable<UnitSettings> UnitsSettings => _unitsSettings;

        private void InitCustomerSettings(string repositoryPath)
        {
            // Open Customer System Settings
            try
            {
                var document = XDocument.Load(repositoryPath + "\\CustomerSettings.xml");
                // If loading or parsing fails, CustomerSettings stays null, a message box is
                // shown, and construction goes on to load the units.
                CustomerSettings = _xmlSetHandler.OpenCustomerSystemSettings(document);
            }
            catch (Exception ex)
            {
                var message = Resources.SystemSettings_WarningCustomerSettingsMessage + ex.Message;
                LogManager.GetCurrentClassLogger().Error(message, ex);
                CustomMessageBox.Show(message, Resources.Database_ExportErrorMessageTitle, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Initializes the units settings.
        /// </summary>
        /// <param name="repositoryPath">The repository path.</param>
        private void InitUnitsSettings(string repositoryPath)
        {
            // Failures are counted and their paths collected so that one message box after the
            // loop can report every bad file. curFile is declared outside the try so the catch can
            // name the file that failed.
            int errorCount = 0;
            var errorFiles = "";
            var curFile = "";
            // A folder that cannot be read is logged and reported in the message box, and no
            // units are loaded.
            string[] repositoryFiles;
            try
            {
                repositoryFiles = Directory.GetFiles(repositoryPath, "*.xml");
            }
            catch (Exception ex)
            {
                var message = Resources.SystemSettings_WarningUnitSettingsMessage + ex.Message;
                LogManager.GetCurrentClassLogger().Error(message, ex);
                CustomMessageBox.Show(message, Resources.Database_ExportErrorMessageTitle, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                return;
            }
            // Directory.GetFiles returns full paths here, so this match tests the whole path and
            // not just the file name. For example, "...\SystemSettings\Unit_4.xml" matches.
            var pattern = new Regex("(Unit_)");

            foreach (var fileName in repositoryFiles)
            {
                try
                {
                    curFile = fileName;

                    //Using a regex pattern to filter files containing "Unit" from the filename
                    if (pattern.Match(curFile).Success)
                    {
                        // A file that fails to load or parse is skipped and counted, and the
                        // remaining files still load.
                        var document = XDocument.Load(curFile);
                        _unitsSettings.Add(_xmlSetHandler.OpenUnitSettings(document));
                    }
                }
                catch (Exception ex)
                {
                    ++errorCount;
                    var message = Resources.SystemSettings_WarningUnitSettingsMessage + ex.Message;
                    LogManager.GetCurrentClassLogger().Error(message, ex);
                    errorFiles += curFile + "\r\n";
                }
            }

            if (errorCount > 0)
            {
                // The wording depends on the count: with 1 bad file the singular text is used, and
                // with 3 the plural text is used. In both cases each path is listed on its own
                // line.
                var message = errorCount == 1 ? "One unit's configuration file is incorrect:\r\n" + errorFiles : "Some units' configuration files are incorrect:\r\n" + errorFiles;
                CustomMessageBox.Show(message, Resources.Database_ExportErrorMessageTitle, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
        }

        public UnitSettings GetUnitSettings(int id)
        {
            // Outside demo mode, id 255 falls back to the unit whose UnitId is 4. In demo mode, id
            // 0 does instead. For example, with demo off, id 255 gives unit 4 and id 7 gives unit
            // 7, or null if no unit 7 was loaded. With demo on, id 255 is looked up as is.
            return
                !IsDemoSettings && id != 255 ? UnitsSettings.Where(unit => unit.UnitId == id).FirstOrDefault() : //the real Id maybe changes
                IsDemoSettings && id != 0 ? UnitsSettings.Where(unit => unit.UnitId == id).FirstOrDefault() : //the real Id maybe changes
                UnitsSettings.Where(unit => unit.UnitId == 4).FirstOrDefault(); //default unit
        }

        public IEnumerable<ParameterWithRange> OpenUnitDefaultSettings(UnitSettings unit)
        {
            var unitName = unit.FullUnitName;
            try
            {
                RtbdXmlImportResult rtdbFile;
                // Without an attached rtdb, the first file in the settings folder whose path
                // matches the pattern is used. For unitName "ABC", "DefaultRtdb_x_ABC.xml"
                // matches. If nothing matches, curFile stays empty, the load throws, and the catch
                // below handles it.
                if (unit.rtdb == null)
                {
                    var repositoryFiles = Directory.GetFiles(_directoryPath, "*.xml");
                    var pattern = new Regex("DefaultRtdb_[a-zA-Z0-9_]*" + unitName + "[a-zA-Z0-9]*"); // Default rtdb xml filename
                    var curFile = "";
                    foreach (var fileName in repositoryFiles)
                    {
                        //Using a regex pattern to filter the file containing the unitName
                        if (pattern.Match(fileName).Success)
                        {
                            curFile = fileName;
                            break;
                        }
                    }

                    var document = XDocument.Load(curFile);
                    rtdbFile = new XmlRtdbHandler().Import(document);
                }
                else
                {
                    rtdbFile = unit.rtdb;
                }

                var rtdbConstStorage = InstanceManager.Container.Resolve<RtdbConstStorage>();
                // Only writable parameters are kept. Each one is paired with the first range of
                // the same name, or with a null range if there is none.
                var parameterRawData = new XmlRtdbHandler().OnlyWritable(rtdbFile, rtdbConstStorage);
                var list = new List<ParameterWithRange>();
                foreach (var parameter in parameterRawData)
                {
                    var parameterName = parameter.Name;
                    var range = rtdbFile.Ranges
                        .Where(r => r.Name == parameterName).FirstOrDefault();

                    // Createa list of parameter with range
                    list.Add(new ParameterWithRange(parameter, range));
                }
                return list;
            }
            catch (Exception ex)
            {
                var message = string.Format(Resources.SystemSettings_WarningUnitRtdbMessage, unitName) + ex.Message;
                LogManager.GetCurrentClassLogger().Error(message, ex);
                CustomMessageBox.Show(message, Resources.Database_ExportErrorMessageTitle, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }

            // Reached only after a failure has been logged and shown, so callers must expect null
            // here.
            return null;
        }

        /// <summary>
        /// Returns parameterRawData
        /// </summary>
        /// <param name="parameterWithRanges">Enumerable of parameterWithRange</param>
        /// <returns>ParameterRawData array</returns>
        public ParameterRawData[] GetParameterRawData(IEnumerable<ParameterWithRange> parameterWithRanges)
        {
            // Keeps the input order. A null argument, such as a failed result from
            // OpenUnitDefaultSettings, makes Select throw ArgumentNullException.
            return parameterWithRanges.Select(delegate (ParameterWithRange parameterWithRange)
            {
                return parameterWithRange.ParameterRawData;
            }).ToArray();
        }

        public void ReinitUnitsSettings()
        {
            // A new list replaces the old one rather than clearing it. Code that already holds the
            // enumerable from UnitsSettings keeps the old units. CustomerSettings is not reloaded.
            _directoryPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), App.UserFolder, @"SystemSettings");
            _unitsSettings = new List<UnitSettings>();
            InitUnitsSettings(_directoryPath);
        }
    }
}
