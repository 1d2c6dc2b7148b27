/*
 * Loads the configurator's system settings from XML files in a folder under the application base
 * directory: one customer settings file, plus every file whose path contains 'Unit_'. Loading
 * happens in the constructor. A failure is logged and shown in a message box instead of being
 * thrown, so CustomerSettings may be null and UnitsSettings may be partial or empty.
 * GetUnitSettings picks a loaded unit by id, falling back to unit 4 in a way that depends on
 * IsDemoSettings. OpenUnitDefaultSettings reads a per-unit default RTDB file and keeps only
 * writable parameters with their ranges. GetParameterRawData turns that result into the raw pairs
 * used for writing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Xml.Linq;
using Valbetra.Dornezo.Configurator.Properties;
using Valbetra.Dornezo.Configurator.Utils;
using Valbetra.Dornezo.Core;
using Valbetra.Dornezo.Rtdb;
using Valbetra.Dornezo.Rtdb.Models;
using Microsoft.Practices.Unity;
using NLog;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    /// <summary>
    /// Настройки системы, состоит из настроек заказчика и настроек блоков.
    /// </summary>
    public class SystemSettings : ISystemSettings
    {
        #region Атрибуты (поля)

        /// <summary>
        /// Null if CustomerSettings.xml could not be loaded or parsed.
        /// </summary>
        private CustomerSettings cstSettings;
        /// <summary>
        /// Filled once in the constructor, in the order Directory.GetFiles returns the files.
        /// </summary>
        private readonly IList<UnitSettings> unitsSettings;
        private readonly string directoryPath;
        private readonly XmlSettingsHandler xmlSetHandler = new XmlSettingsHandler();

        #endregion // атрибуты
        #region Конструкторы

        /// <summary>
        /// Инициализация экземпляра.
        /// </summary>
        public SystemSettings()
        {
            // The relative path from application settings is appended to the base directory as it
            // is; no separator is added.
            this.directoryPath = AppDomain.CurrentDomain.BaseDirectory + Settings.Default.SysytemSettingsRelativePath;

            this.unitsSettings = new List<UnitSettings>();
            // Customer settings are loaded before unit settings. Each has its own try block, so a
            // failure in one does not stop the other.
            this.InitCustomerSettings(this.directoryPath);
            this.InitUnitsSettings(this.directoryPath);
        }

        #endregion // конструкторы
        #region Методы инициализации

        private void InitCustomerSettings(string repositoryPath)
        {
            try
            {
                var xDocument = XDocument.Load(repositoryPath + @"\CustomerSettings.xml");
                this.cstSettings = this.xmlSetHandler.OpenCustomerSystemSettings(xDocument);
            }
            catch (Exception e)
            {
                var message = Resources.SystemSettings_WarningCustomerSettingsMessage + e.Message;
                LogManager.GetCurrentClassLogger().Error(message, e);
                CustomMessageBox.Show(message, Resources.Database_ExportErrorMessageTitle, MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        private void InitUnitsSettings(string repositoryPath)
        {
            try
            {
                string[] files = Directory.GetFiles(repositoryPath, "*.xml");
                // The pattern is matched anywhere in the full path, not only in the file name.
                var reg = new Regex(@"(Unit_)");
                foreach (string s in files)
                {
                    if (reg.Match(s).Success)
                    {
                        // A file that fails to load ends the loop; units added before it stay in
                        // the list.
                        var xDocument = XDocument.Load(s);
                        this.unitsSettings.Add(this.xmlSetHandler.OpenUnitSettings(xDocument));
                    }
                }
            }
            catch (Exception e)
            {
                var message = Resources.SystemSettings_WarningUnitSettingsMessage + e.Message;
                LogManager.GetCurrentClassLogger().Error(message, e);
                CustomMessageBox.Show(message, Resources.Database_ExportErrorMessageTitle, MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        #endregion // методы конструктора
        #region Методы - расчетные

        /// <summary>
        /// Метод возвращает настройки блока в зависимости от его идентификатора.
        /// </summary>
        /// <param name="id">Идентификатор.</param>
        /// <returns>Настройки блока.</returns>
        public UnitSettings GetUnitSettings(int id)
        {
            // Outside demo mode, any id except 0xFF is looked up directly; in demo mode, any id
            // except 0 is. The remaining cases (0xFF outside demo, 0 in demo) return the unit with
            // id 4. Each lookup returns the first match in load order, or null if none matches.
            if (!this.IsDemoSettings && id != 0xFF)
            {
                return (from unit in this.UnitsSettings where unit.UnitId == id select unit).FirstOrDefault();
            }

            if (this.IsDemoSettings && id != 0)
            {
                return (from unit in this.UnitsSettings where unit.UnitId == id select unit).FirstOrDefault();
            }

            return (from unit in this.UnitsSettings where unit.UnitId == 4 select unit).FirstOrDefault();
        }

        /// <summary>
        /// Метод возвращает значения конфигурации по умолчанию для выбранного блока вентиляционной установки.
        /// </summary>
        /// <param name="unitName">Имя блока.</param>
        /// <returns>Коллекци параметров и диапазонов.</returns>
        public IEnumerable<ParameterWithRange> OpenUnitDefaultSettings(string unitName)
        {
            try
            {
                string[] files = Directory.GetFiles(this.directoryPath, "*.xml");
                // unitName is inserted into the pattern unescaped. For unitName 'Xy', both
                // 'DefaultRtdb_Xy.xml' and 'DefaultRtdb_A_Xy2.xml' match.
                var reg = new Regex("DefaultRtdb_[a-zA-Z0-9_]*" + unitName + "[a-zA-Z0-9]*");
                string openPath = "";
                foreach (string s in files)
                {
                    if (reg.Match(s).Success)
                    {
                        openPath = s;
                        // The first matching file in GetFiles order is used.
                        break;
                    }
                }

                // With no match the path stays empty, Load throws, and the method returns null
                // after showing the error message.
                var xDocument = XDocument.Load(openPath);
                var rtdbHandler = new XmlRtdbHandler();
                RtbdXmlImportResult result = rtdbHandler.Import(xDocument);

                var constStorage = InstanceManager.Container.Resolve<RtdbConstStorage>();
                var parameterWithRanges = new List<ParameterWithRange>();
                // Only parameters that OnlyWritable accepts, checked against the const storage
                // resolved from the Unity container, are returned.
                foreach (var parameter in rtdbHandler.OnlyWritable(result, constStorage))
                {
                    // Pairs each parameter with the first range of the same name, or with null
                    // when the file has no range for it.
                    Range range = (from r in result.Ranges where r.Name == parameter.Name select r).FirstOrDefault();
                    parameterWithRanges.Add(new ParameterWithRange(parameter, range));
                }

                return parameterWithRanges;
            }
            catch (Exception e)
            {
                var message = string.Format(Resources.SystemSettings_WarningUnitRtdbMessage, unitName) + e.Message;
                LogManager.GetCurrentClassLogger().Error(message, e);
                CustomMessageBox.Show(message, Resources.Database_ExportErrorMessageTitle, MessageBoxButton.OK, MessageBoxImage.Hand);
            }

            // Reached only after a caught error, so callers must handle a null result.
            return null;
        }

        /// <summary>
        /// Преобразование массива алгоритмов в массив пар параметр и усилитель по правилам десериализации.
        /// </summary>
        /// <param name="parameterWithRanges">Массив алгоритмов.</param>
        /// <returns>Массив пар параметр и усилитель.</returns>
        public ParameterRawData[] GetParameterRawData(IEnumerable<ParameterWithRange> parameterWithRanges)
        {
            // Keeps the input order. A null argument makes Select throw ArgumentNullException, as
            // happens if a failed OpenUnitDefaultSettings result is passed in.
            return parameterWithRanges.Select(parameterWithRange => parameterWithRange.ParameterRawData).ToArray();
        }

        #endregion // методы - расчетные
        #region Свойства интерфейса

        /// <summary>
        /// Идентификатор выбранного блока.
        /// </summary>
        public int CurrentUnit { get; set; }

        /// <summary>
        /// Разрешить дополнительные настройки демонстрационного блока.
        /// </summary>
        public bool IsDemoSettings { get; set; }

        /// <summary>
        /// Параметры для заказчика.
        /// </summary>
        public CustomerSettings CustomerSettings
        {
            get { return this.cstSettings; }
        }

        /// <summary>
        /// Варианты настроек блоков.
        /// </summary>
        public IEnumerable<UnitSettings> UnitsSettings
        {
            get { return this.unitsSettings; }
        }

        #endregion // свойства интерфейса
    }
}
