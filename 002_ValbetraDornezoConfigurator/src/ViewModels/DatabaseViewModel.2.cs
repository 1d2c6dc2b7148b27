/*
 * Backs the database tab. At construction it takes every row of the real-time database buffer and
 * splits it into read-only and writable parameter view models. Each writable row gets a min/max
 * range, taken from the current unit's default settings when one exists there, and otherwise from
 * the limits in the row's own config entry. Commands never talk to the board: reads and writes go
 * out through the ReadRequest and WriteRequest events, which the owner must subscribe to. Export,
 * import and SetAsDefault go through XmlRtdbHandler. Once SetDepending wires the system-ID
 * handler, a change of board system reloads the writable ranges for that unit.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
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
using GalaSoft.MvvmLight.Command;
using Microsoft.Practices.Unity;
using Microsoft.Win32;
using NLog;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
	public class DatabaseViewModel : CitizenViewModel, IDatabaseViewModel, IRtdbDependent
	{
		private readonly System.Windows.Input.ICommand readCmd;
		private readonly System.Windows.Input.ICommand writeCmd;
		private readonly System.Windows.Input.ICommand exportCmd;
		private readonly System.Windows.Input.ICommand importCmd;
		private readonly System.Windows.Input.ICommand fileReadCmd;
		private readonly System.Windows.Input.ICommand setAsDefaultCmd;

		private readonly IEnumerable<IParameterViewModel> readonlyPrms;
		private readonly IEnumerable<IParameterViewModel> writablePrms;

		private readonly RealTimeDataBase rtdb;
		private readonly RtdbConstStorage rtdbConfig;
		private readonly ISystemSettings systemSettings;

		/// <summary>
		/// Starts at 0 and is updated only by the system-ID change handler. SetAsDefault uses it to
		/// pick the unit file, so before the first change it looks up unit 0.
		/// </summary>
		private int systemBoardId;

		public DatabaseViewModel() : base(CitizenId.TabDataBase)
		{
			this.systemSettings = InstanceManager.Container.Resolve<ISystemSettings>();

			this.readCmd = new RelayCommand(this.ReadParams);
			this.writeCmd = new RelayCommand(this.WriteParams);
			this.exportCmd = new RelayCommand(this.Export);
			this.importCmd = new RelayCommand(this.Import);
			this.fileReadCmd = new RelayCommand(this.OnFileRead);
			this.setAsDefaultCmd = new RelayCommand(this.SetAsDefault);

			// rtdb
			this.rtdb = InstanceManager.Container.Resolve<RealTimeDataBase>();
			this.rtdbConfig = InstanceManager.Container.Resolve<RtdbConstStorage>();

			List<IParameterViewModel> wPrms = new List<IParameterViewModel>();
			List<IParameterViewModel> ropPrms = new List<IParameterViewModel>();

            // Default settings of the currently selected unit provide the preferred ranges. Rows
            // not found there fall back to their config limits below.
            IEnumerable<ParameterWithRange> unitParameters = this.systemSettings.OpenUnitDefaultSettings(
				this.systemSettings.GetUnitSettings(this.systemSettings.CurrentUnit).FullUnitName);

			foreach (var row in rtdb.GetBuffer())
			{
				// Null when no unit parameter has the row's name. With duplicate names, the first
				// match wins.
				ParameterWithRange unitParameter =
					unitParameters.Where(parameter => parameter.ParameterRawData.Name == row.Name).FirstOrDefault();

				// An access value other than ReadOnly or ReadWrite aborts the whole constructor
				// with DornezoException.
				switch (row.Config.Access)
				{
					case ParameterAccess.ReadOnly:
						ropPrms.Add(new ParameterViewModel(row));
						break;

					case ParameterAccess.ReadWrite:
						if (unitParameter != null && unitParameter.Range != null)
						{
							wPrms.Add(new ParameterViewModel(row) { Range = unitParameter.Range });
						}
						else
						{
							// Fallback range built from the row's config entry. The cast below
							// must match Type. For any other type, Min and Max stay as the Range
							// constructor leaves them. Invariant culture writes a float limit of
							// 25.5 as "25.5", with a dot.
							Range range = new Range(row.Config.Parameter);
							switch (row.Config.Type)
							{
								case ParameterTypes.UIntType:
									UIntRtdbConfigEntry uRow = (UIntRtdbConfigEntry)row.Config;
									range.Max = uRow.Max.ToString(CultureInfo.InvariantCulture);
									range.Min = uRow.Min.ToString(CultureInfo.InvariantCulture);
									break;
								case ParameterTypes.IntType:
									IntRtdbConfigEntry iRow = (IntRtdbConfigEntry)row.Config;
									range.Max = iRow.Max.ToString(CultureInfo.InvariantCulture);
									range.Min = iRow.Min.ToString(CultureInfo.InvariantCulture);
									break;
								case ParameterTypes.FloatType:
									FloatRtdbConfigEntry fRow = (FloatRtdbConfigEntry)row.Config;
									range.Max = fRow.Max.ToString(CultureInfo.InvariantCulture);
									range.Min = fRow.Min.ToString(CultureInfo.InvariantCulture);
									break;
							}

							wPrms.Add(new ParameterViewModel(row) { Range = range });
						}
						break;

					default:
						throw new DornezoException("Not correct parameter access.");
				}
			}

			// ToArray fixes which parameters exist after construction. UpdateParametersRange later
			// replaces Range on these items but never changes the set.
			this.readonlyPrms = ropPrms.ToArray();
			this.writablePrms = wPrms.ToArray();
		}

		/// <summary>
		/// Saves the current buffer to the unit's default file, then asks the board to load it as
		/// defaults. SaveRtdb reports save errors itself and does not rethrow, so the write request
		/// below is raised even when saving failed.
		/// </summary>
		private void SetAsDefault()
		{
			string settingFileName = AppDomain.CurrentDomain.BaseDirectory
				+ Settings.Default.SysytemSettingsRelativePath
				+ string.Format(Settings.Default.UnitDefaultRtdbName, this.systemSettings.GetUnitSettings(this.systemBoardId).FullUnitName);

			SaveRtdb(settingFileName);

			// The raw value 1 written to this parameter is the trigger for the board-side load.
			uint value = 1;
            RaiseWriteRequest(new[] { new ParameterRawData(ParameterNames.ChiefcommUnitLoadWriteDefaultSettings, RtdbDataConverter.ToRaw(value)) });
		}

		public event Action ReadRequest;
		public event Action<ParameterRawData[]> WriteRequest;
		/// <summary>
		/// The delegate is copied to a local before the null check, so an unsubscribe between the
		/// check and the call cannot cause a null call. With no subscribers, the request does
		/// nothing.
		/// </summary>
		private void RaiseReadRequest()
		{
			var e = this.ReadRequest;
			if (e != null) e();
		}
		private void RaiseWriteRequest(ParameterRawData[] prds)
		{
			var e = this.WriteRequest;
			if (e != null) e(prds);
		}

		#region Prop

		public System.Windows.Input.ICommand SetAsDefaultCommand
		{
			get { return this.setAsDefaultCmd; }
		}

		public System.Windows.Input.ICommand ReadCommand
		{
			get { return this.readCmd; }
		}

		public System.Windows.Input.ICommand WriteCommand
		{
			get { return this.writeCmd; }
		}

		public System.Windows.Input.ICommand ExportToXmlCommand
		{
			get { return this.exportCmd; }
		}

		public System.Windows.Input.ICommand ImportFromXmlCommand
		{
			get { return this.importCmd; }
		}

		public System.Windows.Input.ICommand FileReadCommand
		{
			get { return this.fileReadCmd; }
		}

		public IEnumerable<IParameterViewModel> ReadOnlyParameters
		{
			get { return this.readonlyPrms; }
		}

		public IEnumerable<IParameterViewModel> WritableParameters
		{
			get { return this.writablePrms; }
		}

		#endregion

		#region Command implementation

		private void ReadParams()
		{
			RaiseReadRequest();
		}

		/// <summary>
		/// Only selected writable parameters are sent, each clamped into its current range. If none
		/// are selected, no event is raised.
		/// </summary>
		private void WriteParams()
		{
			List<ParameterRawData> prds = new List<ParameterRawData>();

			foreach (var p in this.writablePrms)
			{
				if (p.IsSelected)
				{
					// Stays this zero value for any type outside the three handled below.
					RawData val = new RawData(0, 0);

					switch (p.Row.Config.Type)
					{
						case ParameterTypes.UIntType:
							uint uEdit;
							uint uMax;
							uint uMin;

						    // Text that does not parse counts as 0. Example: editor "150" with
						    // range "0".."100" becomes 100, and "abc" with min "5" becomes 5.
						    // Because of the else-if, a value above max is set to max without a
						    // min check, which matters only if max < min.
						    var uVal = (uint) (uint.TryParse(p.Editor, out uEdit) ? uEdit : 0);
						    var uMaxOut = (uint) (uint.TryParse(p.Range.Max, out uMax) ? uMax : 0);
						    var uMinOut = (uint) (uint.TryParse(p.Range.Min, out uMin) ? uMin : 0);

						    if (uVal > uMaxOut)
						    {
						        uVal = uMaxOut;
						    }
						    else if (uVal < uMinOut)
						    {
						        uVal = uMinOut;
						    }

						    val = RtdbDataConverter.ToRaw(uVal);
							break;
						case ParameterTypes.IntType:
							int iEdit;
							int iMax;
							int iMin;

						    // Same clamp for signed values. Example: "-5" with min "-2" becomes
						    // -2.
						    var iVal = (int) (int.TryParse(p.Editor, out iEdit) ? iEdit : 0);
						    var iMaxOut = (int) (int.TryParse(p.Range.Max, out iMax) ? iMax : 0);
						    var iMinOut = (int) (int.TryParse(p.Range.Min, out iMin) ? iMin : 0);

						    if (iVal > iMaxOut)
						    {
						        iVal = iMaxOut;
						    }
						    else if (iVal < iMinOut)
						    {
						        iVal = iMinOut;
						    }

						    val = RtdbDataConverter.ToRaw(iVal);
							break;
						case ParameterTypes.FloatType:
							float fEdit;
						    float fMax;
						    float fMin;

						    // The editor text is parsed with the current culture. The range
						    // strings have commas turned into dots and are parsed with invariant
						    // culture, so a stored "1,5" reads as 1.5.
						    var fVal = (float) (float.TryParse(p.Editor, out fEdit) ? fEdit : 0);
						    var fMaxOut = (float) (float.TryParse(p.Range.Max.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out fMax) ? fMax : 0);
						    var fMinOut = (float) (float.TryParse(p.Range.Min.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out fMin) ? fMin : 0);

						    if (fVal > fMaxOut)
						    {
						        fVal = fMaxOut;
						    }
						    else if (fVal < fMinOut)
						    {
						        fVal = fMinOut;
						    }

						    if (p.Row.Config.Parameter == ParameterNames.BCPLMinimumExhaust)
						    {
						        if (p.Editor == "0")
						        {
						            val = new RawData(0u);
						        }
						    }
						    else
						    {
						        val = RtdbDataConverter.ToRaw(fVal);
						    }
							break;
					}

					prds.Add(new ParameterRawData(p.ParamName, val));
				}
			}

			if (prds.Count > 0)
			{
				RaiseWriteRequest(prds.ToArray());
			}
		}

		/// <summary>
		/// Writes only when the dialog returns true. Cancel or close leaves everything unchanged.
		/// </summary>
		private void Export()
		{
			SaveFileDialog sfd = new SaveFileDialog
				{
					DefaultExt = ".xml",
					Filter = Resources.Database_RtdbDataFileFilter,
					Title = Resources.Database_ExportRtdbDataDialogTitle,
					FileName = Resources.Database_RtdbDataDialogTitle,
					AddExtension = true
				};

			var res = sfd.ShowDialog();
			if (res == true)
			{
				SaveRtdb(sfd.FileName);
			}
		}

		private void Import()
		{
			OpenFileDialog ofd = new OpenFileDialog { DefaultExt = ".xml", Filter = Resources.Database_RtdbDataFileFilter, Title = Resources.Database_ImportRtdbDataDialogTitle };

			var result = ofd.ShowDialog();

			if (result == true)
			{
				XmlRtdbHandler handler = new XmlRtdbHandler();

				try
				{
					var xdoc = System.Xml.Linq.XDocument.Load(ofd.FileName);

					RtbdXmlImportResult res = handler.Import(xdoc);

					// Compares the live database's generation version with the id stored in the
					// file. On a mismatch it logs the difference and asks the user. "No" stops the
					// import before anything is written.
					uint currentVersion = this.rtdb.RTDBgenerateVers.Data;
					long xmlVersion = res.RtdbId;

					if (currentVersion != xmlVersion)
					{
						string warnMessage = string.Format(Resources.Database_ImportDataRtdbIdWarningMessage, currentVersion, xmlVersion);
						var logger = LogManager.GetCurrentClassLogger();
						logger.Info(warnMessage);

						if (CustomMessageBox.Show(warnMessage, Resources.Database_ImportDataRtdbIdWarningMessagTitle, MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.No)
						{
							return;
						}
					}

					// The array returned by OnlyWritable for this import and the constant storage
					// is sent as one write request.
					ParameterRawData[] outputRdvs = handler.OnlyWritable(res, this.rtdbConfig);

					RaiseWriteRequest(outputRdvs);
				}
				catch (Exception ex)
				{
					string message = Resources.Database_ImportErrorMessage + ex.Message;

					var logger = LogManager.GetCurrentClassLogger();
					logger.Error(message, ex);

					CustomMessageBox.Show(message, Resources.Database_ImportErrorMessageTitle, MessageBoxButton.OK, MessageBoxImage.Error);
				}
			}
		}

		#endregion

		/// <summary>
		/// Ranges in the same order as WritableParameters, copied to a list so the export sees one
		/// snapshot.
		/// </summary>
		private IEnumerable<Range> GetRanges()
		{
			return WritableParameters.Select(parameter => parameter.Range).ToList();
		}

		/// <summary>
		/// Only xDoc.Save is inside the try. An exception from handler.Export propagates to the
		/// caller.
		/// </summary>
		private void SaveRtdb(string fileName)
		{
			XmlRtdbHandler handler = new XmlRtdbHandler();
			var xDoc = handler.Export(this.rtdbConfig.DbGenerationId, this.rtdb.GetBuffer(), GetRanges());
			try
			{
				xDoc.Save(fileName);
			}
			catch (Exception ex)
			{
				string message = Resources.Database_ExportErrorMessage + ex.Message;

				var logger = LogManager.GetCurrentClassLogger();
				logger.Error(message, ex);

				CustomMessageBox.Show(message, Resources.Database_ExportErrorMessageTitle, MessageBoxButton.OK, MessageBoxImage.Error);
			}
		}

		private void OnFileRead()
		{
		}

		public void SetDepending(DataManager dataManager)
		{
            // Hooks the system-ID handler so board-system changes update ranges and the id
            // SetAsDefault uses.
            AttachHandlers(dataManager.SystemID);
        }

		public IEnumerable<ParameterNames> GetDependending()
		{
			// Declares BoardPMarker as the one parameter this view model depends on.
			return new[] { ParameterNames.BoardPMarker };
		}

		#region Rink

		private void AttachHandlers(SystemIdRtdbDataHandler systemInfo)
		{
            // Runs on every change but acts only when BoardSystems differs from the last seen id.
            // Example: 0 to 3 reloads the ranges, and 3 to 3 does nothing.
            systemInfo.Changed += () =>
            {
                if (systemBoardId != systemInfo.BoardSystems)
                {
                    systemBoardId = systemInfo.BoardSystems;
                    UpdateParametersRange(systemBoardId);
                }
            };
        }

		/// <summary>
		/// Replaces a range only where the unit file has a matching parameter with a non-null
		/// range; others keep their previous range. Any exception, such as an unknown unit or an
		/// unreadable file, is swallowed. A failure partway through leaves some ranges updated and
		/// others not.
		/// </summary>
		private void UpdateParametersRange(int unitId)
		{
			try
			{
                IEnumerable<ParameterWithRange> unitParameters = this.systemSettings.OpenUnitDefaultSettings(
					this.systemSettings.GetUnitSettings(unitId).FullUnitName);

				foreach (var parameterViewModel in WritableParameters)
				{
					ParameterWithRange unitParameter =
						unitParameters.Where(parameter => parameter.ParameterRawData.Name == parameterViewModel.Row.Name).FirstOrDefault();

					if (unitParameter != null && unitParameter.Range != null)
					{
						parameterViewModel.Range = unitParameter.Range;
					}
				}
			}
			catch (Exception)
			{
			}
		}
		#endregion
	}
}
