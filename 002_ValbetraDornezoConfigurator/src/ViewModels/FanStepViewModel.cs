/*
 * Edits one fan speed step of a device parameter. UpdateValue unpacks the step's speed ratio, auto
 * setback, duty cycle and enable flag from a 32-bit parameter word, and GetParamData packs them
 * back into one. Changing the speed ratio or the auto setback recomputes Extract and Supply as
 * that percentage of the two calibration reference values. The min and max speed limits are static
 * fields shared by every instance, so the FanStepSpeed1 and FanStepSpeed2 instances set each
 * other's bounds through UpadteMaxMin, and the Update methods change limits seen by all steps.
 * Most setters raise the Changed event, so an owner can react to any edit.
 */
using System;
using System.Windows;
using Valbetra.Dornezo.Rtdb;
using Valbetra.Dornezo.Rtdb.Models;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public class FanStepViewModel : ViewModelLocal
    {
        /// <summary>
        /// Plain fields read by VisibilityNUD, VisibilityTB and UpdateValue; setting them raises no
        /// change notification.
        /// </summary>
        public bool Is277Version;
        public bool IsOldVersion;
        /// <summary>
        /// Raw byte sent to the device; a setback of 0.5 is kept here as 96, see AutoSetback.
        /// </summary>
        private byte _autoSetback;

        private float _autoSetbackStep = 1f;
        private byte _dutyCycle;

        private bool _enable;
        private uint _extract;
        /// <summary>
        /// These limit fields are static, so a write through any instance changes the bounds every
        /// instance reports; the numeric suffix matches the FanStepSpeed parameter whose
        /// MaxSpeedRatio or MinSpeedRatio returns it.
        /// </summary>
        private static uint _maxspeedCustom = 255;
        private static uint _maxspeedRatio1;
        private static uint _maxspeedRatio2 = 100;
        private static uint _maxspeedRatio3 = 100;
        private static readonly uint _maxspeedRatio0 = 0;
        private static uint _maxspeedRatio4 = 255;
        private static uint _minspeedCustom;
        private static uint _minspeedRatio1;
        private static uint _minspeedRatio2;
        private static uint _minspeedRatio3;
        private static readonly uint _minspeedRatio0 = 0;
        private static readonly uint _minspeedRatio4 = 100;
        private uint _refValCalibrEx;
        private uint _refValCalibrSupl;
        private string _sformat = "F0";
        private uint _supply;
        private byte _speedRatio;
        private bool _isVisible;

        /// <summary>
        /// UpadteMaxMin runs while SpeedRatio is still 0, so creating the FanStepSpeed1 or
        /// FanStepSpeed2 instance resets the shared step 2 minimum or step 1 maximum to 0.
        /// </summary>
        public FanStepViewModel(ParameterNames parName, string stepName)
        {
            ParamName = parName;
            Name = stepName;
            UpadteMaxMin();
            RaisePropertyChanged("VisibilityNUD");
            RaisePropertyChanged("VisibilityTB");
        }

        public bool IsEditable { get; set; }

        public bool IsEnabled
        {
            get { return _enable; }
            set
            {
                _enable = value;
                RaisePropertyChanged("IsEnabled");
                OnChanged();
            }
        }

        public bool IsVisible
        {
            get { return _isVisible; }
            set
            {
                _isVisible = value;
                RaisePropertyChanged("IsVisible");
            }
        }

        public byte DutyCycle
        {
            get { return _dutyCycle; }
            set
            {
                _dutyCycle = value;
                RaisePropertyChanged("DutyCycle");
                OnChanged();
            }
        }

        public byte SpeedRatio
        {
            get { return _speedRatio; }
            set
            {
                // An unchanged ratio skips all work, so writing the same value again fires no
                // Changed.
                if (_speedRatio != value)
                {
                    _speedRatio = value;
                    UpadteMaxMin();
                    // Extract and Supply are SpeedRatio percent of the reference values, truncated
                    // by the uint cast: ratio 50 with RefValCalibrEx 300 gives 150, and ratio 33
                    // with 10 gives 3.3, stored as 3.
                    Extract = (uint)((SpeedRatio / 100f) * RefValCalibrEx);
                    Supply = (uint)((SpeedRatio / 100f) * RefValCalibrSupl);
                    RaisePropertyChanged("SpeedRatio");
                    RaisePropertyChanged("MaxSpeedRatio");
                    RaisePropertyChanged("MinSpeedRatio");
                    OnChanged();
                }
            }
        }

        /// <summary>
        /// The getter turns the stored 96 back into 0.5, but only for steps whose Name contains
        /// "4"; any other stored byte is returned as a whole number.
        /// </summary>
        public float AutoSetback
        {
            get
            {
                if (_autoSetback == 96 && Name.Contains("4"))
                {
                    return 0.5f;
                }
                return _autoSetback;
            }
            set
            {
                // Only a step named with "4" steps by 0.5, and only while the value is at most 1.
                // Stepping up from 0 therefore gives 0.5, 1 and then 1.5, which the next check
                // turns into 2.
                if (Name.Contains("4") && value <= 1f)
                {
                    AutoSetbackStep = 0.5f;
                }
                else
                {
                    AutoSetbackStep = 1f;
                }

                // A value of 1.5 becomes 2 rather than being truncated to 1; any other fraction
                // except 0.5 is truncated by the byte cast below, e.g. 2.7 becomes 2.
                if (value == 1.5f)
                {
                    value = 2f;
                }
                if (value == 0.5f)
                {
                    _autoSetback = 96;
                    sFormat = "F1";
                }
                else
                {
                    sFormat = "F0";
                    _autoSetback = (byte)value;
                }
                // SpeedRatio is unchanged here, yet Extract and Supply are recomputed and
                // SpeedRatio is raised anyway. ZeroIsOff is raised because it reads AutoSetback.
                // Counting the AutoSetbackStep and sFormat setters, one assignment fires Changed
                // three times.
                Extract = (uint)((SpeedRatio / 100f) * RefValCalibrEx);
                Supply = (uint)((SpeedRatio / 100f) * RefValCalibrSupl);
                RaisePropertyChanged("AutoSetback");
                RaisePropertyChanged("ZeroIsOff");
                RaisePropertyChanged("Extract");
                RaisePropertyChanged("Supply");
                RaisePropertyChanged("SpeedRatio");
                OnChanged();
            }
        }

        public float AutoSetbackStep
        {
            get { return _autoSetbackStep; }
            set
            {
                _autoSetbackStep = value;
                RaisePropertyChanged("AutoSetbackStep");
                OnChanged();
            }
        }

        public ParameterNames ParamName { get; }

        public string Name { get; }

        public string sFormat
        {
            get { return _sformat; }
            set
            {
                _sformat = value;
                RaisePropertyChanged("sFormat");
                OnChanged();
            }
        }

        public uint Extract
        {
            get { return _extract; }
            set
            {
                if (_extract != value)
                {
                    _extract = value;
                    RaisePropertyChanged("Extract");
                }
            }
        }

        /// <summary>
        /// The upper limit is chosen by ParamName. Step limits come from the shared fields, demand
        /// speeds follow the step 4 maximum capped at 255, the auto step is fixed at 100, and any
        /// other parameter gets 200.
        /// </summary>
        public uint MaxSpeedRatio
        {
            get
            {
                switch (ParamName)
                {
                    case ParameterNames.FanStepSpeed0:
                        return _maxspeedRatio0;
                    case ParameterNames.FanStepSpeed1:
                        return _maxspeedRatio1;
                    case ParameterNames.FanStepSpeed2:
                        return _maxspeedRatio2;
                    case ParameterNames.FanStepSpeed3:
                        return _maxspeedRatio3;
                    case ParameterNames.FanStepSpeed4:
                        return _maxspeedRatio4;
                    case ParameterNames.FanAutoStepSpeed:
                        return 100;
                    case ParameterNames.DemandSpeed0:
                    case ParameterNames.DemandSpeed1:
                    case ParameterNames.DemandSpeed2:
                        return _maxspeedRatio4 < 255 ? _maxspeedRatio4 : (uint)255;
                    case ParameterNames.FanCustomSpeed:
                        return _maxspeedCustom;
                    default:
                        return 200;
                }
            }
        }

        /// <summary>
        /// For the auto step this is the smaller of the step 1 minimum and 100 (a step 1 minimum of
        /// 30 gives 30, 150 gives 100). For demand speeds it is the larger of the step 1 maximum
        /// and 100.
        /// </summary>
        public uint MinSpeedRatio
        {
            get
            {
                switch (ParamName)
                {
                    case ParameterNames.FanStepSpeed0:
                        return _minspeedRatio0;
                    case ParameterNames.FanStepSpeed1:
                        return _minspeedRatio1;
                    case ParameterNames.FanStepSpeed2:
                        return _minspeedRatio2;
                    case ParameterNames.FanStepSpeed3:
                        return _minspeedRatio3;
                    case ParameterNames.FanStepSpeed4:
                        return _minspeedRatio4;
                    case ParameterNames.FanAutoStepSpeed:
                        return _minspeedRatio1 > _minspeedRatio4 ? _minspeedRatio4 : _minspeedRatio1;
                    case ParameterNames.DemandSpeed0:
                    case ParameterNames.DemandSpeed1:
                    case ParameterNames.DemandSpeed2:
                        return _maxspeedRatio1 > _minspeedRatio4 ? _maxspeedRatio1 : _minspeedRatio4;
                    case ParameterNames.FanCustomSpeed:
                        return _minspeedCustom;
                    default:
                        return 0;
                }
            }
        }

        /// <summary>
        /// A new reference value recomputes only its own output; an equal value is ignored.
        /// </summary>
        public uint RefValCalibrEx
        {
            get { return _refValCalibrEx; }
            set
            {
                if (_refValCalibrEx != value)
                {
                    _refValCalibrEx = value;
                    Extract = (uint)((SpeedRatio / 100f) * _refValCalibrEx);
                }
            }
        }

        public uint RefValCalibrSupl
        {
            get { return _refValCalibrSupl; }
            set
            {
                if (_refValCalibrSupl != value)
                {
                    _refValCalibrSupl = value;
                    Supply = (uint)((SpeedRatio / 100f) * _refValCalibrSupl);
                }
            }
        }

        public uint Supply
        {
            get { return _supply; }
            set
            {
                if (_supply != value)
                {
                    _supply = value;
                    RaisePropertyChanged("Supply");
                }
            }
        }

        /// <summary>
        /// VisibilityLabel and VisibilityNLabel are opposites, switched only by whether this is
        /// step 3.
        /// </summary>
        public Visibility VisibilityLabel
        {
            get { return ParamName == ParameterNames.FanStepSpeed3 ? Visibility.Visible : Visibility.Collapsed; }
        }

        public Visibility VisibilityNLabel
        {
            get { return ParamName == ParameterNames.FanStepSpeed3 ? Visibility.Collapsed : Visibility.Visible; }
        }

        /// <summary>
        /// VisibilityNUD and VisibilityTB are opposite in every branch. In the old version the
        /// auto, custom and demand steps use the TB form; in the 277 version only custom and demand
        /// do; otherwise steps 0 and 3 do.
        /// </summary>
        public Visibility VisibilityNUD
        {
            get
            {
                if (IsOldVersion)
                {
                    if (ParamName == ParameterNames.FanAutoStepSpeed || ParamName == ParameterNames.DemandSpeed0 ||
                        ParamName == ParameterNames.FanCustomSpeed || ParamName == ParameterNames.DemandSpeed1 ||
                        ParamName == ParameterNames.DemandSpeed2)
                    {
                        return Visibility.Collapsed;
                    }
                }
                if (Is277Version)
                {
                    if (ParamName == ParameterNames.DemandSpeed0 || ParamName == ParameterNames.FanCustomSpeed ||
                        ParamName == ParameterNames.DemandSpeed1 || ParamName == ParameterNames.DemandSpeed2)
                    {
                        return Visibility.Collapsed;
                    }
                }
                return ParamName == ParameterNames.FanStepSpeed3 || ParamName == ParameterNames.FanStepSpeed0
                    ? Visibility.Collapsed
                    : Visibility.Visible;
            }
        }

        public Visibility VisibilityTB
        {
            get
            {
                if (IsOldVersion)
                {
                    if (ParamName == ParameterNames.FanAutoStepSpeed || ParamName == ParameterNames.DemandSpeed0 ||
                        ParamName == ParameterNames.FanCustomSpeed || ParamName == ParameterNames.DemandSpeed1 ||
                        ParamName == ParameterNames.DemandSpeed2)
                    {
                        return Visibility.Visible;
                    }
                }
                if (Is277Version)
                {
                    if (ParamName == ParameterNames.DemandSpeed0 || ParamName == ParameterNames.FanCustomSpeed ||
                        ParamName == ParameterNames.DemandSpeed1 || ParamName == ParameterNames.DemandSpeed2)
                    {
                        return Visibility.Visible;
                    }
                }
                return ParamName == ParameterNames.FanStepSpeed3 || ParamName == ParameterNames.FanStepSpeed0
                    ? Visibility.Visible
                    : Visibility.Collapsed;
            }
        }

        public Visibility ZeroIsOff
        {
            get { return AutoSetback == 0 ? Visibility.Visible : Visibility.Collapsed; }
        }

        public event Action<FanStepViewModel> Changed;

        /// <summary>
        /// Acts only on the step 3 instance: a non-zero value pins step 3's shared limits and its
        /// ratio to 0, and zero pins them to 100. It writes _speedRatio directly, so Extract,
        /// Supply and Changed are not updated here.
        /// </summary>
        public void AutoReset3(byte value)
        {
            if (ParamName == ParameterNames.FanStepSpeed3)
            {
                if (value != 0)
                {
                    _maxspeedRatio3 = 0;
                    _minspeedRatio3 = 0;
                    _speedRatio = 0;
                }
                else
                {
                    _maxspeedRatio3 = 100;
                    _minspeedRatio3 = 100;
                    _speedRatio = 100;
                }
                RaisePropertyChanged("MaxSpeedRatio");
                RaisePropertyChanged("MinSpeedRatio");
                RaisePropertyChanged("SpeedRatio");
            }
        }

        /// <summary>
        /// Packs the step into one word, low byte first: SpeedRatio, the raw setback byte,
        /// DutyCycle, then 1 or 0 for IsEnabled. Ratio 60, setback 2, duty 50 and enabled give
        /// 0x0132023C; UpdateValue unpacks the same layout.
        /// </summary>
        public RawData GetParamData()
        {
            return RtdbDataConverter.ToRaw(0 | SpeedRatio | (_autoSetback << 8) | (DutyCycle << 16) | ((IsEnabled ? 1 : 0) << 24));
        }

        /// <summary>
        /// Values above 255 are clamped to 255, and negative values leave the step 4 maximum
        /// unchanged; this shared limit also bounds the demand speeds.
        /// </summary>
        public void UpdateMax4(int value)
        {
            if (value >= 0 && value <= 255)
            {
                _maxspeedRatio4 = (uint)value;
                RaisePropertyChanged("SpeedRatio");
            }
            if (value > 255)
            {
                _maxspeedRatio4 = 255;
                RaisePropertyChanged("SpeedRatio");
            }
        }

        /// <summary>
        /// Raising step 1's minimum above its maximum pushes that maximum and step 2's minimum up
        /// to it, and also lifts step 2's maximum if that is now lower. A minimum of 80 with max1
        /// 60 and max2 70 leaves max1, min2 and max2 all at 80. Values outside 0 to 255 are
        /// ignored.
        /// </summary>
        public void UpdateMin1(int value)
        {
            if (value >= 0 && value <= 255)
            {
                _minspeedRatio1 = (uint)value;
                if (_minspeedRatio1 > _maxspeedRatio1)
                {
                    _maxspeedRatio1 = _minspeedRatio1;
                    _minspeedRatio2 = _maxspeedRatio1;
                    if (_maxspeedRatio1 > _maxspeedRatio2)
                    {
                        _maxspeedRatio2 = _minspeedRatio2;
                    }
                }
                RaisePropertyChanged("SpeedRatio");
            }
        }

        /// <summary>
        /// Values above 255 are ignored and leave the shared custom limit as it was.
        /// </summary>
        public void UpdateMinCustom(uint value)
        {
            if (value >= 0 && value <= 255)
            {
                _minspeedCustom = value;
            }
        }

        public void UpdateMaxCustom(uint value)
        {
            if (value >= 0 && value <= 255)
            {
                _maxspeedCustom = value;
            }
        }

        /// <summary>
        /// Reverses GetParamData. In the old version the payload ratio is ignored: auto, custom and
        /// demand steps get fixed ratios, and every other step keeps its current one. In the 277
        /// version only the auto step takes the payload ratio. Each setter used here fires Changed,
        /// so one load fires it several times.
        /// </summary>
        public void UpdateValue(uint paramVal)
        {
            byte b3 = (byte)((paramVal >> 24) & byte.MaxValue);
            byte b2 = (byte)((paramVal >> 16) & byte.MaxValue);
            byte b1 = (byte)((paramVal >> 8) & byte.MaxValue);
            byte speedRatio = (byte)(paramVal & byte.MaxValue);
            if (IsOldVersion)
            {
                if (ParamName == ParameterNames.FanAutoStepSpeed)
                {
                    SpeedRatio = 49;
                }
                if (ParamName == ParameterNames.DemandSpeed0)
                {
                    SpeedRatio = 100;
                }
                if (ParamName == ParameterNames.FanCustomSpeed)
                {
                    SpeedRatio = 130;
                }
                if (ParamName == ParameterNames.DemandSpeed1)
                {
                    SpeedRatio = 130;
                }
                if (ParamName == ParameterNames.DemandSpeed2)
                {
                    SpeedRatio = 130;
                }
            }
            else if (Is277Version)
            {
                if (ParamName == ParameterNames.FanAutoStepSpeed)
                {
                    SpeedRatio = speedRatio;
                }
                if (ParamName == ParameterNames.DemandSpeed0)
                {
                    SpeedRatio = 100;
                }
                if (ParamName == ParameterNames.FanCustomSpeed)
                {
                    SpeedRatio = 130;
                }
                if (ParamName == ParameterNames.DemandSpeed1)
                {
                    SpeedRatio = 130;
                }
                if (ParamName == ParameterNames.DemandSpeed2)
                {
                    SpeedRatio = 130;
                }
            }
            else
            {
                SpeedRatio = speedRatio;
            }
            // Byte 96 on a step named with "4" is decoded as 0.5, which the setter stores back as
            // 96 with the one-decimal format.
            if (b1 == 96 && Name.Contains("4"))
            {
                AutoSetback = 0.5f;
            }
            else
            {
                AutoSetback = b1;
            }
            DutyCycle = b2;
            IsEnabled = b3 > 0;

            // Runs again because the SpeedRatio setter skips UpadteMaxMin when the ratio did not
            // change.
            UpadteMaxMin();
            RaisePropertyChanged("MaxSpeedRatio");
            RaisePropertyChanged("MinSpeedRatio");
        }

        /// <summary>
        /// The delegate is copied before the null check, so a handler removed between the check and
        /// the call cannot cause a null reference.
        /// </summary>
        private void OnChanged()
        {
            Action<FanStepViewModel> handler = Changed;
            if (handler != null) handler(this);
        }

        /// <summary>
        /// Publishes this step's ratio as a neighbour's bound: step 1's ratio becomes step 2's
        /// minimum, and step 2's ratio becomes step 1's maximum; other steps change nothing.
        /// </summary>
        private void UpadteMaxMin()
        {
            switch (ParamName)
            {
                case ParameterNames.FanStepSpeed1:
                    _minspeedRatio2 = SpeedRatio;
                    break;
                case ParameterNames.FanStepSpeed2:
                    _maxspeedRatio1 = SpeedRatio;
                    break;
            }
        }
    }
}
