/*
 * Builds the database tab. At construction every row of the real-time database buffer becomes a
 * read-only or a writable parameter view model. Each writable one gets its range from the current
 * unit's default settings or, when those have none, from the row's own config limits. Reading and
 * writing are not done here: they are raised as ReadRequest and WriteRequest events for
 * subscribers to carry out. WriteParams clamps the selected editors to their ranges, Import
 * forwards writable values from an XML file, and SetAsDefault saves the buffer as the unit
 * defaults before requesting ApplyDefaultSettings. When the board system id reported through
 * SetDepending changes, ranges are reloaded for the new unit.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using Valbetra.Dornezo.Configurator.Models;
using Valbetra.Dornezo.Configurator.Policy;
using Valbetra.Dornezo.Configurator.Properties;
using Valbetra.Dornezo.Configurator.Utils;
using Valbetra.Dornezo.Core;
using Valbetra.Dornezo.Core.Exceptions;
using Valbetra.Dornezo.Rtdb;
using Valbetra.Dornezo.Rtdb.Models;
using GalaSoft.MvvmLight.CommandWpf;
using Unity;
using Microsoft.Win32;
using NLog;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    /// <summary>
    /// Модель представления вкладки "База данных".
    /// </summary>
    public class DatabaseViewModel : CitizenViewModel, IDatabaseViewModel, IRtdbDependent
    {
        /// <summary>
        /// Supplies the unit settings and the default-settings files that the parameter ranges come
        /// from.
        /// </summary>
        private readonly ISystemSettings systemSettings;

        /// <summary>
        /// Source of the rows shown on the tab and of the generation id that Import compares
        /// against the file.
        /// </summary>
        private readonly RealTimeDataBase rtdb;

        /// <summary>
        /// Constant config storage: its DbGenerationId is written on export, and Import uses it to
        /// keep only writable parameters.
        /// </summary>
        private readonly RtdbConstStorage rtdbConfig;

        /// <summary>
        /// Board system id last seen from the SystemID handler. It is 0 until a Changed event
        /// reports a different value, and SetAsDefault uses it to pick the unit file name.
        /// </summary>
        private int systemBoardId;

        /// <summary>
        /// Инициализирует экземпляр класса <see cref="DatabaseViewModel"/>.
        /// </summary>
        public DatabaseViewModel():
            base(CitizenId.TabDataBase)
        {
            // Services are resolved from the container before the range lookup below, which needs
            // systemSettings.
            systemSettings = InstanceManager.Container.Resolve<ISystemSettings>();
            // Each command calls a private method with no can-execute check, so all of them stay
            // enabled.
            ReadCommand = new RelayCommand(ReadParams);
            WriteCommand = new RelayCommand(WriteParams);
            ExportToXmlCommand = new RelayCommand(Export);
            ImportFromXmlCommand = new RelayCommand(Import);
            FileReadCommand = new RelayCommand(OnFileRead);
            SetAsDefaultCommand = new RelayCommand(SetAsDefault);
            rtdb = InstanceManager.Container.Resolve<RealTimeDataBase>();
            rtdbConfig = InstanceManager.Container.Resolve<RtdbConstStorage>();
            List<IParameterViewModel> writable = new List<IParameterViewModel>();
            List<IParameterViewModel> readOnly = new List<IParameterViewModel>();
            // Ranges come from the default settings of the unit current at construction;
            // UpdateParametersRange replaces them later if the board reports another system id.
            IEnumerable<ParameterWithRange> ranges = systemSettings.OpenUnitDefaultSettings(
                systemSettings.GetUnitSettings(systemSettings.CurrentUnit));
            foreach (IRtdbRow row in rtdb.GetBuffer())
            {
                // Matched by parameter name. FirstOrDefault gives null when the settings have no
                // entry for the row, which sends a ReadWrite row to the config-limit branch below.
                ParameterWithRange range = ranges.Where(parameter => parameter.ParameterRawData.Name == row.Name).FirstOrDefault();
                // Only ReadOnly and ReadWrite are accepted; any other access value aborts
                // construction.
                switch (row.Config.Access)
                {
                    case ParameterAccess.ReadOnly:
                        readOnly.Add(new ParameterViewModel(row));
                        break;
                    case ParameterAccess.ReadWrite:
                        if (range != null && range.Range != null)
                        {
                            writable.Add(new ParameterViewModel(row) { Range = range.Range });
                        }
                        else
                        {
                            // Fallback range built from the row config. For UInt, Int and Float
                            // the limits are formatted with the invariant culture, so a float max
                            // of 1.5 is stored as "1.5" under any UI culture; other types keep
                            // whatever the Range constructor set.
                            Range defaultRange = new Range(row.Config.Parameter);
                            switch (row.Config.Type)
                            {
                                case ParameterTypes.UInt:
                                    // The cast relies on Type matching the concrete config entry
                                    // class; a mismatch throws InvalidCastException.
                                    UIntRtdbConfigEntry unsignedEntry = (UIntRtdbConfigEntry)row.Config;
                                    defaultRange.Max = unsignedEntry.Max.ToString(CultureInfo.InvariantCulture);
                                    defaultRange.Min = unsignedEntry.Min.ToString(CultureInfo.InvariantCulture);
                                    break;
                                case ParameterTypes.Int:
                                    IntRtdbConfigEntry signedEntry = (IntRtdbConfigEntry)row.Config;
                                    defaultRange.Max = signedEntry.Max.ToString(CultureInfo.InvariantCulture);
                                    defaultRange.Min = signedEntry.Min.ToString(CultureInfo.InvariantCulture);
                                    break;
                                case ParameterTypes.Float:
                                    FloatRtdbConfigEntry floatEntry = (FloatRtdbConfigEntry)row.Config;
                                    defaultRange.Max = floatEntry.Max.ToString(CultureInfo.InvariantCulture);
                                    defaultRange.Min = floatEntry.Min.ToString(CultureInfo.InvariantCulture);
                                    break;
                            }

                            writable.Add(new ParameterViewModel(row) { Range = defaultRange });
                        }

                        break;
                    default:
                        throw new DornezoException("Not correct parameter access.");
                }
            }

            // The arrays are fixed here; afterwards only the Range of the existing view models
            // changes, never the collections.
            ReadOnlyParameters = readOnly.ToArray();
            WritableParameters = writable.ToArray();
        }

        /// <summary>
        /// Получает команду-обработчик команды на установку текущих параметров как заводских.
        /// </summary>
        public System.Windows.Input.ICommand SetAsDefaultCommand { get; }

        #region IDatabaseViewModel

        /// <summary>
        /// Событие, происходящее при запросе на чтение.
        /// </summary>
        public event Action ReadRequest;

        /// <summary>
        /// Событие, происходящее при запросе на запись.
        /// </summary>
        public event Action<ParameterRawData[]> WriteRequest;

        /// <summary>
        /// Обработчик команды запроса чтения параметра.
        /// </summary>
        public System.Windows.Input.ICommand ReadCommand { get; }

        /// <summary>
        /// Обработчик команды запроса записи параметров.
        /// </summary>
        public System.Windows.Input.ICommand WriteCommand { get; }

        /// <summary>
        /// Экспорт базы данных в XML файл.
        /// </summary>
        public System.Windows.Input.ICommand ExportToXmlCommand { get; }

        /// <summary>
        /// Импорт базы данных из XML файла.
        /// </summary>
        public System.Windows.Input.ICommand ImportFromXmlCommand { get; }

        /// <summary>
        /// Обработка запроса чтения из файла
        /// </summary>
        public System.Windows.Input.ICommand FileReadCommand { get; }

        /// <summary>
        /// Коллекция параметров для чтения.
        /// </summary>
        public IEnumerable<IParameterViewModel> ReadOnlyParameters { get; }

        /// <summary>
        /// Коллекция параметров для записи.
        /// </summary>
        public IEnumerable<IParameterViewModel> WritableParameters { get; }

        #endregion

        /// <summary>
        /// Вызвать событие запроса чтения параметра.
        /// </summary>
        public void ReadParams()
        {
            RaiseReadRequest();
        }

        #region IRtdbDependent

        /// <summary>
        /// Устанавливает зависимости данных.
        /// </summary>
        /// <param name="dataManager">Обработчик данных.</param>
        public void SetDepending(DataManager dataManager)
        {
            // Only the SystemID handler is used, matching SysBTy, the single parameter
            // GetDependending returns.
            AttachHandlers(dataManager.SystemID);
        }

        /// <summary>
        /// Порядок параметров в возвращаемом массиве соответствует очередности объектов в GetDependingVmList.
        /// </summary>
        /// <returns>Массив параметров.</returns>
        public IEnumerable<ParameterNames> GetDependending()
        {
            return new[] { ParameterNames.SysBTy };
        }

        #endregion

        #region Методы

        private void AttachHandlers(SystemIdRtdbDataHandler systemInfo)
        {
            // Reacts only when BoardSystems differs from the stored id, so repeated notifications
            // with the same id do not reload the settings.
            systemInfo.Changed += delegate
                {
                    if (systemBoardId != systemInfo.BoardSystems)
                    {
                        systemBoardId = systemInfo.BoardSystems;
                        UpdateParametersRange(systemBoardId);
                    }
                };
        }

        private void Export()
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog
            {
                DefaultExt = ".xml",
                Filter = Resources.Database_RtdbDataFileFilter,
                Title = Resources.Database_ExportRtdbDataDialogTitle,
                FileName = ResourcesName.Database_RtdbDataDialogTitle,
                AddExtension = true
            };
            // ShowDialog returns a nullable bool, and only an explicit true saves; Cancel or
            // closing the dialog does nothing.
            if (saveFileDialog.ShowDialog() == true)
            {
                SaveRtdb(saveFileDialog.FileName);
            }
        }

        private IEnumerable<Range> GetRanges()
        {
            // ToList takes a snapshot in WritableParameters order, so the exporter gets the ranges
            // as they are at call time.
            return WritableParameters.Select(parameter => parameter.Range).ToList();
        }

        private void Import()
        {
            var fd = new OpenFileDialog
                         {
                             DefaultExt = ".xml",
                             Filter = Resources.Database_RtdbDataFileFilter,
                             Title = Resources.Database_ImportRtdbDataDialogTitle
                         };
            if (fd.ShowDialog() == true)
            {
                XmlRtdbHandler handler = new XmlRtdbHandler();
                try
                {
                    // Everything from loading the file to raising WriteRequest is inside the try.
                    // A bad file, a failed import or an exception from a WriteRequest subscriber
                    // therefore all end in the same error box.
                    var doc = System.Xml.Linq.XDocument.Load(fd.FileName);
                    RtbdXmlImportResult param = handler.Import(doc);
                    // The connected database's generation id is compared with the one stored in
                    // the file. For example, 7 against 9 logs a warning and lets the user stop
                    // with No; equal ids import without asking.
                    uint uRtdbId = rtdb.RTDBgenerateVers.Data;
                    long xRtdbId = param.RtdbId;
                    if (uRtdbId != xRtdbId)
                    {
                        string message = string.Format(
                            CultureInfo.CurrentCulture,
                            ResourcesUniq.Database_ImportDataRtdbIdWarningMessage,
                            uRtdbId,
                            xRtdbId);
                        LogManager.GetCurrentClassLogger().Info(message);
                        if (CustomMessageBox.Show(
                            message,
                            Resources.Database_ImportDataRtdbIdWarningMessagTitle,
                            MessageBoxButton.YesNo,
                            MessageBoxImage.Exclamation) == MessageBoxResult.No)
                        {
                            // Stops the import before anything is sent to WriteRequest.
                            return;
                        }
                    }
                    // Only parameters that rtdbConfig marks as writable are kept; the write itself
                    // is left to WriteRequest subscribers.
                    ParameterRawData[] prds = handler.OnlyWritable(param, rtdbConfig);
                    RaiseWriteRequest(prds);
                }
                catch (Exception ex)
                {
                    string message = Resources.Database_ImportErrorMessage + ex.Message;
                    LogManager.GetCurrentClassLogger().Error(message, ex);
                    CustomMessageBox.Show(
                        message,
                        Resources.Database_ImportErrorMessageTitle,
                        MessageBoxButton.OK,
                        MessageBoxImage.Error);
                }
            }
        }

        private void OnFileRead()
        {
        }

        private void RaiseReadRequest()
        {
            // Copying the delegate to a local keeps the null check and the call on the same
            // invocation list, even if a subscriber detaches in between.
            Action handler = ReadRequest;
            if (handler != null)
            {
                handler();
            }
        }

        private void RaiseWriteRequest(ParameterRawData[] prds)
        {
            Action<ParameterRawData[]> handler = WriteRequest;
            if (handler != null)
            {
                handler(prds);
            }
        }

        private void SaveRtdb(string fileName)
        {
            var handler = new XmlRtdbHandler();
            // The document is built before the try, so only failures while saving the file are
            // caught and shown; errors while building it reach the caller.
            var doc = handler.Export(rtdbConfig.DbGenerationId, rtdb.GetBuffer(), GetRanges());
            try
            {
                doc.Save(fileName);
            }
            catch (Exception exception)
            {
                string message = Resources.Database_ExportErrorMessage + exception.Message;
                LogManager.GetCurrentClassLogger().Error(message, exception);
                CustomMessageBox.Show(
                    message,
                    Resources.Database_ExportErrorMessageTitle,
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
            }
        }

        private void SetAsDefault()
        {
            // The path is AppData, UserFolder, SystemSettings, then the file name made by
            // formatting UnitDefaultRtdbName with the full unit name for systemBoardId. Leading
            // backslashes are trimmed because Path.Combine treats a segment starting with one as
            // rooted and would drop the folders before it.
            string fileName = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                App.UserFolder,
                "SystemSettings",
                string.Format(Settings.Default.UnitDefaultRtdbName, systemSettings.GetUnitSettings(systemBoardId).FullUnitName).TrimStart('\\'));
            // The current buffer is saved as the unit default first; only then is
            // ApplyDefaultSettings sent with value 1 through WriteRequest.
            SaveRtdb(fileName);
            uint isApply = 1u;
            RaiseWriteRequest(new ParameterRawData[] { new ParameterRawData(ParameterNames.ApplyDefaultSettings, RtdbDataConverter.ToRaw(isApply)) });
        }

        private void UpdateParametersRange(int unitId)
        {
            try
            {
                // Any exception while opening the unit settings or assigning ranges is caught and
                // ignored, so parameters not yet reached keep their previous range.
                var ranges = systemSettings.OpenUnitDefaultSettings(systemSettings.GetUnitSettings(unitId));
                foreach (var parameterViewModel in WritableParameters)
                {
                    ParameterWithRange range = ranges.Where(parameter => parameter.ParameterRawData.Name == parameterViewModel.Row.Name).FirstOrDefault();
                    // A parameter with no entry in the new settings keeps its current range rather
                    // than going back to its config limits.
                    if (range != null && range.Range != null)
                    {
                        parameterViewModel.Range = range.Range;
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        private void WriteParams()
        {
            var parameters = new List<ParameterRawData>();
            // Only selected writable parameters are sent. Each editor text is parsed, clamped to
            // the parameter's range and converted to raw data.
            foreach (IParameterViewModel parameterViewModel in WritableParameters)
            {
                if (parameterViewModel.IsSelected)
                {
                    // Initial value, kept when no case below assigns data, for example for a type
                    // other than UInt, Int or Float.
                    RawData data = new RawData(0, 0);
                    switch (parameterViewModel.Row.Config.Type)
                    {
                        case ParameterTypes.UInt:
                            uint uValue, uMax, uMin;
                            // A limit or editor text that fails to parse becomes 0. Editor "250"
                            // with max "100" gives 100; editor "abc" with min "5" gives 5; an
                            // unparsable max turns every positive input into 0.
                            uint inputUnint = uint.TryParse(parameterViewModel.Editor, out uValue) ? uValue : default(uint);
                            uint maxValue = uint.TryParse(parameterViewModel.Range.Max, out uMax) ? uMax : default(uint);
                            uint minValue = uint.TryParse(parameterViewModel.Range.Min, out uMin) ? uMin : default(uint);
                            // The min check runs only when the value is not above max.
                            if (inputUnint > maxValue)
                            {
                                inputUnint = maxValue;
                            }
                            else if (inputUnint < minValue)
                            {
                                inputUnint = minValue;
                            }

                            data = RtdbDataConverter.ToRaw(inputUnint);
                            break;
                        case ParameterTypes.Int:
                            int iValue, iMax, iMin;
                            // Same clamping for signed values: editor "-20" with min "-10" is sent
                            // as -10.
                            int inputInt = int.TryParse(parameterViewModel.Editor, out iValue) ? iValue : default(int);
                            int maxInt = int.TryParse(parameterViewModel.Range.Max, out iMax) ? iMax : default(int);
                            int minInt = int.TryParse(parameterViewModel.Range.Min, out iMin) ? iMin : default(int);
                            if (inputInt > maxInt)
                            {
                                inputInt = maxInt;
                            }
                            else if (inputInt < minInt)
                            {
                                inputInt = minInt;
                            }

                            data = RtdbDataConverter.ToRaw(inputInt);
                            break;
                        case ParameterTypes.Float:
                            // The limits are stored with "." whatever the culture (see the constructor).
                            float fValue, fMax, fMin;
                            // The editor text is parsed with the current culture, while the limits
                            // below use the invariant one.
                            float inputFloat = float.TryParse(parameterViewModel.Editor, out fValue) ? fValue : default(float);
                            float maxFloat = float.TryParse(parameterViewModel.Range.Max, NumberStyles.Float, CultureInfo.InvariantCulture, out fMax) ? fMax : default(float);
                            float minFloat = float.TryParse(parameterViewModel.Range.Min, NumberStyles.Float, CultureInfo.InvariantCulture, out fMin) ? fMin : default(float);
                            if (inputFloat > maxFloat)
                            {
                                inputFloat = maxFloat;
                            }
                            else if (inputFloat < minFloat)
                            {
                                inputFloat = minFloat;
                            }

                            // IsTestModeOn is not converted from the float. Editor text exactly
                            // "0" sends RawData(0u); any other text leaves the RawData(0, 0) set
                            // above.
                            if (parameterViewModel.Row.Config.Parameter == ParameterNames.IsTestModeOn)
                            {
                                if (parameterViewModel.Editor == "0")
                                {
                                    data = new RawData(0u);
                                }
                            }
                            else
                            {
                                data = RtdbDataConverter.ToRaw(inputFloat);
                            }

                            break;
                    }

                    parameters.Add(new ParameterRawData(parameterViewModel.ParamName, data));
                }
            }

            // No event is raised when no parameter is selected.
            if (parameters.Count > 0)
            {
                RaiseWriteRequest(parameters.ToArray());
            }
        }

        #endregion
    }
}
