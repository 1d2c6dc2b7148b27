/*
 * Edits demand-control setpoints: winter and summer relative humidity, VOC and CO2 levels chosen
 * from a Low/Medium/High setpoints table, and the demand temperature controller's enable flag and
 * PBand value. SetDepending subscribes to device values, turning each received VOC and CO2 ppm
 * triple back into a level by comparing it with the table, and disabling the RH and band entries
 * on zero readings. Component changes drive the RHEnabled, VOCEnabled and CO2Enabled flags, and
 * the firmware version sets IsSummerWinterBypass. GetRtdbData picks the table column to send
 * either from the Voc and CO2 list selections or, in bypass mode, from the numeric RVoc and RCO2
 * values.
 */
using System;
using System.Collections.Generic;
using Valbetra.Dornezo.Configurator.Models;
using Valbetra.Dornezo.Configurator.Policy;
using Valbetra.Dornezo.Core;
using Valbetra.Dornezo.Rtdb;
using Valbetra.Dornezo.Rtdb.Models;
using Microsoft.Practices.Unity;
using BoardComponents = Valbetra.Dornezo.Configurator.Models.BoardComponents;
using Components = Valbetra.Dornezo.Configurator.Models.Components;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public class AutoSetpointSettingsViewModel : SettingPartViewModel,IRtdbDependent, IRtdbUpdates
    {
        private readonly RangeSettingViewModel rh;
        private readonly RangeSettingViewModel rhsummer;
        private readonly VocSetpointViewModelManager voc;
        private readonly CO2SetpointViewModelManager co2;
        private readonly RangeSettingTextViewModel rvoc;
        private readonly RangeSettingTextViewModel rco2;
        private readonly RangeSettingViewModel demandpband;
        private readonly ISystemSettings systemSettings;
        /// <summary>
        /// Holds the Low, Medium and High ppm columns. Selections are mapped to these columns and
        /// device readings are compared against them.
        /// </summary>
        private Table setpointsTable;
        /// <summary>
        /// Holds the VOC ppm triple last received from the device, and after GetRtdbData the column
        /// last chosen. It is returned as the fallback whenever no level maps.
        /// </summary>
        private Table.Collumn currentSetpointState;
        /// <summary>
        /// Plays the same role for the CO2 triple. It is kept separate so the VOC and CO2 levels
        /// can point at different table columns.
        /// </summary>
        private Table.Collumn currentSetpointStateCO2;

        public AutoSetpointSettingsViewModel() : base(CitizenId.SettingAutoSetpointDemand, ResetSettingsAvailable.Allowed)
        {
            systemSettings = InstanceManager.Container.Resolve<ISystemSettings>();
            setpointsTable = systemSettings.CustomerSettings.SetpointsTable;
            rh = systemSettings.CustomerSettings.SetDemand;
            rhsummer = systemSettings.CustomerSettings.SetDemandSummer;
            voc = new VocSetpointViewModelManager();
            co2 = new CO2SetpointViewModelManager();
            rvoc = new RangeSettingTextViewModel();
            rco2 = new RangeSettingTextViewModel();
            // Created here rather than taken from CustomerSettings. It starts at 0.5 within 0.5 to
            // 5 and shows one decimal; OnReset in this class does not set it.
            demandpband = new RangeSettingViewModel()
            {
                Minimum = 0.5,
                Maximum = 5,
                Exponent = 0.5,
                Value = 0.5,
                ValueFormat = "0.0"
            };
            // Created empty so the VocSetpoint handler has objects to fill and the GetTableColumn
            // fallbacks have something to return before any table column is chosen.
            currentSetpointState = new Table.Collumn();
            currentSetpointStateCO2 = new Table.Collumn();
        }

        public RangeSettingViewModel Rh
        {
            get { return rh; }
        }



        public RangeSettingViewModel RhSummer
        {
            get { return rhsummer; }
        }

        public RangeSettingViewModel DemandPBand
        {
            get { return demandpband; }
        }

        public VocSetpointViewModelManager Voc
        {
            get { return voc; }
        }

        public CO2SetpointViewModelManager CO2
        {
            get { return co2; }
        }

        /// <summary>
        /// RVoc and RCO2 carry the level as a number. GetTableColumnR reads 0, 1 and 2 as Low,
        /// Medium and High, and the VocSetpoint handler writes the matched kind cast to int, or -1
        /// when nothing matched.
        /// </summary>
        public RangeSettingTextViewModel RVoc
        {
            get { return rvoc; }
        }
        public RangeSettingTextViewModel RCO2
        {
            get { return rco2; }
        }

        #region Свойства для ВОС и RH

        private bool rHEnabled;

        public bool RHEnabled
        {
            get { return rHEnabled; }
            set
            {
                rHEnabled = value;
                RaisePropertyChanged("RHEnabled");
            }
        }

        private bool vOCEnabled;

        public bool VOCEnabled
        {
            get { return vOCEnabled; }
            set
            {
                vOCEnabled = value;
                RaisePropertyChanged("VOCEnabled");
            }
        }
        private bool cO2Enabled;
        public bool CO2Enabled
        {
            get { return cO2Enabled; }
            set
            {
                cO2Enabled = value;
                RaisePropertyChanged("CO2Enabled");
            }
        }

        #endregion

        /// <summary>
        /// TypeReset 0 runs the base reset and reapplies the CustomerSettings RH defaults. Any other
        /// value sets both the winter and the summer RH to the same prmRomIdxRhSetPointval.
        /// </summary>
        public override void OnReset()
        {
            if (systemSettings.CustomerSettings.TypeReset == 0)
            {
                base.OnReset();
                Rh.Value = systemSettings.CustomerSettings.SetDemand.Default;
                RhSummer.Value = systemSettings.CustomerSettings.SetDemandSummer.Default;
            }
            else
            {
                Rh.Value = systemSettings.CustomerSettings.prmRomIdxRhSetPointval;
                RhSummer.Value = systemSettings.CustomerSettings.prmRomIdxRhSetPointval;

            }
            // Both selections return to Low whichever reset branch ran; the CO2 manager also takes
            // VocSetPointKind values.
            Voc.SetSelected(VocSetPointKind.Low);
            CO2.SetSelected(VocSetPointKind.Low);
        }


        #region Свойства для редактирования R-ВОС по зимнему и лету

        private bool isSummerWinterBypass;

        public bool IsSummerWinterBypass
        {
            get { return isSummerWinterBypass; }
            set
            {
                // Raises PropertyChanged only on a real change.
                if (isSummerWinterBypass != value)
                {
                    isSummerWinterBypass = value;
                    RaisePropertyChanged("IsSummerWinterBypass");
                }
            }
        }
        #endregion

        public void SetDepending(DataManager dataManager)
        {
            // IsSummerWinterBypass becomes true once the reported FirmwareVersion is at least
            // Version296. It switches GetRtdbData to the RVoc/RCO2 path.
            dataManager.FirmwareVer.Changed += () =>
                                                   {
                                                       FirmwareVersion = dataManager.FirmwareVer.Value;
                                                       IsSummerWinterBypass = FirmwareVersion >= Version296;
                                                   };
            var rhsp = dataManager.RhSetpoint;
            rhsp.Changed += () =>
                                {
                                    // Zero disables the winter RH entry and keeps its old value;
                                    // any other reading copies the value and enables the entry.
                                    if (rhsp.Value == 0)
                                        rh.IsEnabled = false;
                                    else
                                    {
                                        rh.Value = rhsp.Value;
                                        rh.IsEnabled = true;
                                    }
                                };

            var sp = dataManager.VocSetpoint;
            // One VocSetpoint update carries both triples: the External values fill the CO2 state
            // and the Unit values fill the VOC state. Each triple is then classified against the
            // table and pushed to both the list selection and the numeric RVoc/RCO2 value, so
            // either GetRtdbData path starts from the device state.
            sp.Changed += () =>
                              {
                                  currentSetpointStateCO2.Co2.Ppm1 = sp.PPM1External;
                                  currentSetpointStateCO2.Co2.Ppm2 = sp.PPM2External;
                                  currentSetpointStateCO2.Co2.Ppm3 = sp.PPM3External;
                                  currentSetpointState.Voc.Ppm1 = sp.PPM1Unit;
                                  currentSetpointState.Voc.Ppm2 = sp.PPM2Unit;
                                  currentSetpointState.Voc.Ppm3 = sp.PPM3Unit;
                                  Voc.SetSelected(GetSetPoint(currentSetpointState));
                                  CO2.SetSelected(GetSetPointCO2(currentSetpointStateCO2));
                                  RVoc.Value = GetSetPointInt(currentSetpointState);
                                  RCO2.Value = GetSetPointCO2Int(currentSetpointStateCO2);
                              };

            var cmpnts = dataManager.Components;
            // VOC and RH availability come from the board components, while CO2 availability comes
            // from the Hac1 components.
            cmpnts.Changed += () =>
                                  {
                                      VOCEnabled = cmpnts.CheckComponent(BoardComponents.VocSens);
                                      RHEnabled = cmpnts.CheckComponent(BoardComponents.RhSens);
                                  };

            var hacCmpn = dataManager.Hac1Components;
            hacCmpn.Changed += () =>
                                  {
                                      CO2Enabled = hacCmpn.CheckComponent(Components.CO2Sensor);
                                  };

            var rhspsummer = dataManager.RHSetpointSummer;
            rhspsummer.Changed += () =>
                                {
                                    if (rhspsummer.Value == 0)
                                        rhsummer.IsEnabled = false;
                                    else
                                    {
                                        rhsummer.Value = rhspsummer.Value;
                                        rhsummer.IsEnabled = true;
                                    }
                                };

            dataManager.DemandTempControllerEnable.Changed += () =>
            {
                DemandTempControllerEnable = dataManager.DemandTempControllerEnable.Value;
            };

            dataManager.DemandTempControllerPBand.Changed += () =>
            {
                // A band of exactly 0 disables the entry, the same zero rule used for the RH
                // setpoints.
                if (dataManager.DemandTempControllerPBand.Value == 0.0f)
                    demandpband.IsEnabled = false;
                else
                {
                    demandpband.Value = dataManager.DemandTempControllerPBand.Value;
                    demandpband.IsEnabled = true;
                }
            };
        }

        private bool demandTempControllerEnable;

        public bool DemandTempControllerEnable
        {
            get { return demandTempControllerEnable; }
            set
            {
                if (demandTempControllerEnable != value)
                {
                    demandTempControllerEnable = value;
                    RaisePropertyChanged("DemandTempControllerEnable");
                }
            }
        }

        /// <summary>
        /// Covers winter RH, both ppm triples and the demand controller's enable flag and band.
        /// </summary>
        public IEnumerable<ParameterNames> GetDependending()
        {
            return new[]
                   {
                       ParameterNames.prmIndexRhSetpoint,
                       ParameterNames.prmIndexVOCSetPointPPM1L,
                       ParameterNames.prmIndexVOCSetPointPPM2L,
                       ParameterNames.prmIndexVOCSetPointPPM3L,
                       ParameterNames.prmIndexCO2SetPointPPM1L,
                       ParameterNames.prmIndexCO2SetPointPPM2L,
                       ParameterNames.prmIndexCO2SetPointPPM3L,
                       ParameterNames.prmIndexDemandTempControllerEnable,
                       ParameterNames.prmIndexDemandTempControllerPBand,
                   };

        }

        public IEnumerable<ParameterRawData> GetRtdbData()
        {
            double rhsp = 0;
            double rhspsummer = 0;

            // A disabled RH entry is sent as 0. The int cast truncates, so 45.7 goes out as 45.
            if (rh.IsEnabled)
                rhsp = rh.Value;
            if (rhsummer.IsEnabled)
                rhspsummer = rhsummer.Value;

            // Chooses where the column comes from and stores it back into the state fields, so a
            // later fallback returns what was last sent.
            if (isSummerWinterBypass)
            {
                currentSetpointState = GetTableColumnR();
                currentSetpointStateCO2 = GetTableColumnCO2R();
            }
            else
            {
                currentSetpointState = GetTableColumn();
                currentSetpointStateCO2 = GetTableColumnCO2();
            }

            // Ten parameters: winter RH, three VOC ppm values, three CO2 ppm values, the
            // controller enable as 1 or 0, the band value, and summer RH. The band value is sent
            // whether or not its entry is enabled.
            return new[]
                   {
                       new ParameterRawData(ParameterNames.prmIndexRhSetpoint, RtdbDataConverter.ToRaw((int)rhsp)),
                       new ParameterRawData(ParameterNames.prmIndexVOCSetPointPPM1L,
                                            RtdbDataConverter.ToRaw(currentSetpointState.Voc.Ppm1)),
                       new ParameterRawData(ParameterNames.prmIndexVOCSetPointPPM2L,
                                            RtdbDataConverter.ToRaw(currentSetpointState.Voc.Ppm2)),
                       new ParameterRawData(ParameterNames.prmIndexVOCSetPointPPM3L,
                                            RtdbDataConverter.ToRaw(currentSetpointState.Voc.Ppm3)),
                       new ParameterRawData(ParameterNames.prmIndexCO2SetPointPPM1L,
                                            RtdbDataConverter.ToRaw(currentSetpointStateCO2.Co2.Ppm1)),
                       new ParameterRawData(ParameterNames.prmIndexCO2SetPointPPM2L,
                                            RtdbDataConverter.ToRaw(currentSetpointStateCO2.Co2.Ppm2)),
                       new ParameterRawData(ParameterNames.prmIndexCO2SetPointPPM3L,
                                            RtdbDataConverter.ToRaw(currentSetpointStateCO2.Co2.Ppm3)),
                       new ParameterRawData(ParameterNames.prmIndexDemandTempControllerEnable, RtdbDataConverter.ToRaw(DemandTempControllerEnable ? 1 : 0)),
                       new ParameterRawData(ParameterNames.prmIndexDemandTempControllerPBand, RtdbDataConverter.ToRaw(DemandPBand.Value)),
                       new ParameterRawData(ParameterNames.prmIndexRhSetpointSummer, RtdbDataConverter.ToRaw((int)rhspsummer)),
                   };


        }

        private Table.Collumn GetTableColumn()
        {
            // With no selection the current column is kept, and a kind outside the three cases
            // falls through to it as well.
            if (voc.Selected == null)
                return currentSetpointState;

            switch (voc.Selected.Value)
            {
                case VocSetPointKind.Low:
                    return setpointsTable.Low;
                case VocSetPointKind.Medium:
                    return setpointsTable.Medium;
                case VocSetPointKind.High:
                    return setpointsTable.High;
            }
            return currentSetpointState;
        }

        /// <summary>
        /// Same mapping for the CO2 selection, falling back to the CO2 state.
        /// </summary>
        private Table.Collumn GetTableColumnCO2()
        {
            if (co2.Selected == null)
                return currentSetpointStateCO2;

            switch (co2.Selected.Value)
            {
                case VocSetPointKind.Low:
                    return setpointsTable.Low;
                case VocSetPointKind.Medium:
                    return setpointsTable.Medium;
                case VocSetPointKind.High:
                    return setpointsTable.High;
            }
            return currentSetpointStateCO2;
        }
        /// <summary>
        /// Used in bypass mode: 0 maps to Low, 1 to Medium and 2 to High. Any other value,
        /// including the -1 written for an unmatched reading, returns the current state, so the
        /// last known triple is sent again.
        /// </summary>
        private Table.Collumn GetTableColumnR()
        {
            double v = rvoc.Value;
            double d = rvoc.Value;
            
            if (d == 0)
                return setpointsTable.Low;
           
            if (d == 1)
                return setpointsTable.Medium;
            
            if (d == 2)
                return setpointsTable.High;
            
            return currentSetpointState;
        }
        /// <summary>
        /// Same numeric mapping for RCO2, falling back to the CO2 state.
        /// </summary>
        private Table.Collumn GetTableColumnCO2R()
        {
            double v = rco2.Value;
            double d = rco2.Value;

            if (d == 0)
                return setpointsTable.Low;

            if (d == 1)
                return setpointsTable.Medium;

            if (d == 2)
                return setpointsTable.High;

            return currentSetpointStateCO2;
        }

        /// <summary>
        /// Tests run High, then Medium, then Low, and the first match wins. High needs every ppm at
        /// or below the High column's value, Medium needs an exact match, and Low needs every ppm
        /// at or above the Low column's. With a High column of 800/900/1000, a reading of
        /// 700/850/950 is High. If no test holds, the result is the kind cast from -1.
        /// </summary>
        private VocSetPointKind GetSetPoint(Table.Collumn clmn)
        {

            if (clmn.Voc.Ppm1 <= setpointsTable.High.Voc.Ppm1 && clmn.Voc.Ppm2 <= setpointsTable.High.Voc.Ppm2 && clmn.Voc.Ppm3 <= setpointsTable.High.Voc.Ppm3)
                return VocSetPointKind.High;
            if (clmn.Voc.Ppm1 == setpointsTable.Medium.Voc.Ppm1 && clmn.Voc.Ppm2 == setpointsTable.Medium.Voc.Ppm2 && clmn.Voc.Ppm3 == setpointsTable.Medium.Voc.Ppm3)
                return VocSetPointKind.Medium;
            if (clmn.Voc.Ppm1 >= setpointsTable.Low.Voc.Ppm1 && clmn.Voc.Ppm2 >= setpointsTable.Low.Voc.Ppm2 && clmn.Voc.Ppm3 >= setpointsTable.Low.Voc.Ppm3)
                return VocSetPointKind.Low;
            return (VocSetPointKind)Math.Round(-1.0);

        }

        /// <summary>
        /// Same classification for the CO2 triple against the Co2 values of each column.
        /// </summary>
        private VocSetPointKind GetSetPointCO2(Table.Collumn clmn)
        {
            if (clmn.Co2.Ppm1 <= setpointsTable.High.Co2.Ppm1 && clmn.Co2.Ppm2 <= setpointsTable.High.Co2.Ppm2 && clmn.Co2.Ppm3 <= setpointsTable.High.Co2.Ppm3)
                return VocSetPointKind.High;
            if (clmn.Co2.Ppm1 == setpointsTable.Medium.Co2.Ppm1 && clmn.Co2.Ppm2 == setpointsTable.Medium.Co2.Ppm2 && clmn.Co2.Ppm3 == setpointsTable.Medium.Co2.Ppm3)
                return VocSetPointKind.Medium;
            if (clmn.Co2.Ppm1 >= setpointsTable.Low.Co2.Ppm1 && clmn.Co2.Ppm2 >= setpointsTable.Low.Co2.Ppm2 && clmn.Co2.Ppm3 >= setpointsTable.Low.Co2.Ppm3)
                return VocSetPointKind.Low;
            return (VocSetPointKind)Math.Round(-1.0);

        }
        /// <summary>
        /// Integer form for RVoc and RCO2, -1 when GetSetPoint matched nothing.
        /// </summary>
        private int GetSetPointInt(Table.Collumn clmn)
        {
            return (int)GetSetPoint(clmn);
        }
        private int GetSetPointCO2Int(Table.Collumn clmn)
        {
            return (int)GetSetPointCO2(clmn);
        }
    }
}
