/*
 * Edits one fan speed step that the device stores as a single packed 32-bit word. UpdateValue
 * splits that word into enable, duty cycle, auto-setback and speed bytes, and GetParamData packs
 * the edited bytes back. The parameter name given at construction decides which visibility flags
 * apply and which speed bounds are reported. The bounds live in static fields shared by all
 * instances, so steps constrain each other. Each edit of a packed setting raises notifications and
 * the Changed event, and Extract and Supply follow speed percent times the calibration references.
 */
using Valbetra.Dornezo.Rtdb;
using Valbetra.Dornezo.Rtdb.Models;
using System;
using System.Windows;
using System.Windows.Markup;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public class FanStepViewModel : ViewModelLocal
    {
        #region Отображение компонентов представления

        /// <summary>
        /// For any parameter, exactly one of this property and VisibilityTB is Visible, because
        /// both getters test the same cases in the same order with opposite results. The old
        /// version collapses all five Dh15 parameters here. The 277 version collapses only four,
        /// leaving Dh15FanSpeedSupVF visible. ABMaxMin and level 1 are collapsed on every version.
        /// </summary>
        public Visibility VisibilityNUD
        {
            get
            {
                if (IsOldVersion)
                {
                    switch (pn)
                    {
                        case ParameterNames.DEFINE_Value_Name_Dh15FanSpeedSupVF: //2.3.20

                        case ParameterNames.DEFINE_Value_Name_Dh15FanSpeedExVMax:
                        case ParameterNames.DEFINE_Value_Name_Dh15FanSpeedSupVMin:
                        case ParameterNames.DEFINE_Value_Name_Dh15FanSpeedSupVMax:
                        case ParameterNames.DEFINE_Value_Name_Dh15FanSpeedExVMin:
                            return Visibility.Collapsed;
                    }
                }
                if (Is277Version)
                {
                    switch (pn)
                    {
                        case ParameterNames.DEFINE_Value_Name_Dh15FanSpeedExVMax:
                        case ParameterNames.DEFINE_Value_Name_Dh15FanSpeedSupVMin:
                        case ParameterNames.DEFINE_Value_Name_Dh15FanSpeedSupVMax:
                        case ParameterNames.DEFINE_Value_Name_Dh15FanSpeedExVMin:
                            return Visibility.Collapsed;
                    }
                }
                switch (pn)
                {
                    case ParameterNames.DEFINE_Value_Name_ABMaxMin: //MaxMin Speed
                    case ParameterNames.DEFINE_Value_Name_OperationPrincipleLevel1Control:
                        return Visibility.Collapsed;
                }
                return Visibility.Visible;
            }
        }

        /// <summary>
        /// This is the mirror of VisibilityNUD. When adding a parameter, keep the case lists of
        /// both getters in step, or the step would show both controls or neither.
        /// </summary>
        public Visibility VisibilityTB
        {
            get
            {
                if (IsOldVersion)
                {
                    switch (pn)
                    {
                        case ParameterNames.DEFINE_Value_Name_Dh15FanSpeedSupVF: //2.3.20

                        case ParameterNames.DEFINE_Value_Name_Dh15FanSpeedExVMax:
                        case ParameterNames.DEFINE_Value_Name_Dh15FanSpeedSupVMin:
                        case ParameterNames.DEFINE_Value_Name_Dh15FanSpeedSupVMax:
                        case ParameterNames.DEFINE_Value_Name_Dh15FanSpeedExVMin:
                            return Visibility.Visible;
                    }
                }
                if (Is277Version)
                {
                    switch (pn)
                    {
                        case ParameterNames.DEFINE_Value_Name_Dh15FanSpeedExVMax:
                        case ParameterNames.DEFINE_Value_Name_Dh15FanSpeedSupVMin:
                        case ParameterNames.DEFINE_Value_Name_Dh15FanSpeedSupVMax:
                        case ParameterNames.DEFINE_Value_Name_Dh15FanSpeedExVMin:
                            return Visibility.Visible;
                    }
                }
                switch (pn)
                {
                    case ParameterNames.DEFINE_Value_Name_ABMaxMin:
                    case ParameterNames.DEFINE_Value_Name_OperationPrincipleLevel1Control:
                        return Visibility.Visible;
                }
                return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Only ABMaxMin shows this label, and VisibilityNLabel is its exact complement.
        /// </summary>
        public Visibility VisibilityLabel
        {
            get
            {
                switch (pn)
                {
                    case ParameterNames.DEFINE_Value_Name_ABMaxMin:
                        return Visibility.Visible;
                }
                return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Depends on AutoSetback, which is why the AutoSetback setter raises ZeroIsOff. A setback
        /// of 0.5, stored as 96, is not zero and hides it.
        /// </summary>
        public Visibility ZeroIsOff
        {
            get
            {
                if (AutoSetback == 0)
                    return Visibility.Visible;
                return Visibility.Collapsed;
            }
        }

        public Visibility VisibilityNLabel
        {
            get
            {
                switch (pn)
                {
                    case ParameterNames.DEFINE_Value_Name_ABMaxMin:
                        return Visibility.Collapsed;
                }
                return Visibility.Visible;
            }
        }

        #endregion Отображение компонентов представления

        #region Свойства и методы для максимальных и минимальных скоростей вентиляторов

        /// <summary>
        /// Acts only on the ABMaxMin step and does nothing for any other. A nonzero value sets the
        /// shared level-3 bounds and this step's speed to 0, and zero sets them to 100. It writes
        /// the speedRatio field directly. So, unlike the SpeedRatio setter, it neither recomputes
        /// Extract or Supply nor fires Changed.
        /// </summary>
        public void AutoReset3(byte value) //если вкл. min.Speed.Air.Quakity
        {
            switch (pn)
            {
                case ParameterNames.DEFINE_Value_Name_ABMaxMin:

                    if (value != 0)
                    {
                        maxspeedRatio3 = 0;
                        minspeedRatio3 = 0;

                        speedRatio = 0;
                    }
                    else
                    {
                        maxspeedRatio3 = 100;
                        minspeedRatio3 = 100;

                        speedRatio = 100;
                    }
                    RaisePropertyChanged("MaxSpeedRatio");
                    RaisePropertyChanged("MinSpeedRatio");
                    RaisePropertyChanged("SpeedRatio");
                    break;
            }
        }

        /// <summary>
        /// These fields are static, so one copy is shared by every FanStepViewModel. Suffixes 0 to
        /// 4 serve Level1, Level2, Level3, ABMaxMin and NightCoolingMaxMin in MaxSpeedRatio and
        /// MinSpeedRatio. When one instance changes them, only that instance raises notifications.
        /// </summary>
        private static uint maxspeedRatio0 = 0, minspeedRatio0 = 0;
        private static uint maxspeedRatio1 = 0, minspeedRatio1 = 0;
        private static uint maxspeedRatio2 = 100, minspeedRatio2 = 0;
        private static uint maxspeedRatio3 = 100, minspeedRatio3 = 0;
        private static uint maxspeedRatio4 = 255, minspeedRatio4 = 100;

        /// <summary>
        /// Upper speed limit for this step, chosen by parameter name. The four Dh15 parameters
        /// other than SupVF reuse the night-cooling maximum (maxspeedRatio4), capped at 255. SupVF
        /// is fixed at 100, and any unlisted parameter gets 200.
        /// </summary>
        public uint MaxSpeedRatio
        {
            get
            {
                switch (pn)
                {
                    case ParameterNames.DEFINE_Value_Name_OperationPrincipleLevel1Control:
                        return maxspeedRatio0;

                    case ParameterNames.DEFINE_Value_Name_OperationPrincipleLevel2Control:
                        return maxspeedRatio1;

                    case ParameterNames.DEFINE_Value_Name_OperationPrincipleLevel3Control:
                        return maxspeedRatio2;

                    case ParameterNames.DEFINE_Value_Name_ABMaxMin:
                        return maxspeedRatio3;

                    case ParameterNames.DEFINE_Value_Name_NightCoolingMaxMin:
                        return maxspeedRatio4;

                    case ParameterNames.DEFINE_Value_Name_Dh15FanSpeedSupVF:
                        return 100;

                    case ParameterNames.DEFINE_Value_Name_Dh15FanSpeedExVMax:
                        if (maxspeedRatio4 > 255)
                            return 255;
                        return maxspeedRatio4;

                    case ParameterNames.DEFINE_Value_Name_Dh15FanSpeedSupVMin:
                        if (maxspeedRatio4 > 255)
                            return 255;
                        return maxspeedRatio4;

                    case ParameterNames.DEFINE_Value_Name_Dh15FanSpeedSupVMax:
                        if (maxspeedRatio4 > 255)
                            return 255;
                        return maxspeedRatio4;

                    case ParameterNames.DEFINE_Value_Name_Dh15FanSpeedExVMin:
                        if (maxspeedRatio4 > 255)
                            return 255;
                        return maxspeedRatio4;
                }

                return 200;
            }
        }

        /// <summary>
        /// Lower speed limit, chosen the same way. For Dh15FanSpeedSupVF it is the level-2 minimum
        /// capped at 100, so 120 gives 100 and 40 gives 40. For the other four Dh15 parameters it
        /// is the level-2 maximum, but never below 100, so 80 gives 100 and 150 gives 150. Unlisted
        /// parameters get 0.
        /// </summary>
        public uint MinSpeedRatio
        {
            get
            {
                switch (pn)
                {
                    case ParameterNames.DEFINE_Value_Name_OperationPrincipleLevel1Control:
                        return minspeedRatio0;

                    case ParameterNames.DEFINE_Value_Name_OperationPrincipleLevel2Control:
                        return minspeedRatio1;

                    case ParameterNames.DEFINE_Value_Name_OperationPrincipleLevel3Control:
                        return minspeedRatio2;

                    case ParameterNames.DEFINE_Value_Name_ABMaxMin:
                        return minspeedRatio3;

                    case ParameterNames.DEFINE_Value_Name_NightCoolingMaxMin:
                        return minspeedRatio4;

                    case ParameterNames.DEFINE_Value_Name_Dh15FanSpeedSupVF:
                        if (minspeedRatio1 > 100)
                            return 100;
                        return minspeedRatio1;

                    case ParameterNames.DEFINE_Value_Name_Dh15FanSpeedExVMax:
                    case ParameterNames.DEFINE_Value_Name_Dh15FanSpeedSupVMin:
                    case ParameterNames.DEFINE_Value_Name_Dh15FanSpeedSupVMax:
                    case ParameterNames.DEFINE_Value_Name_Dh15FanSpeedExVMin:
                        if (maxspeedRatio1 > 100)
                            return maxspeedRatio1;
                        return 100;
                }
                return 0;
            }
        }

        #endregion Свойства и методы для максимальных и минимальных скоростей вентиляторов

        /// <summary>
        /// Unpacks a device word byte by byte: bits 24-31 are enable, 16-23 duty cycle, 8-15
        /// auto-setback and 0-7 speed. For example, 0x01320564 gives enable 1, duty 50, setback 5
        /// and speed 100.
        /// </summary>
        public void UpdateValue(uint paramVal)
        {
            var enable = (paramVal >> 24) & 0xFF;
            var dutyCycle = (paramVal >> 16) & 0xFF;
            var autoSetback = (paramVal >> 8) & 0xFF;
            var speedRatio = (paramVal >> 0) & 0xFF;

            // For Dh15 parameters the received speed byte is ignored and a fixed speed is set per
            // parameter. The exception is the 277 version, where Dh15FanSpeedSupVF takes the
            // received byte. IsOldVersion is tested first, so if both flags are set the
            // old-version values win.
            if (IsOldVersion && IsDh15Parameter())
            {
                if (pn == ParameterNames.DEFINE_Value_Name_Dh15FanSpeedSupVF)
                    SpeedRatio = 49;
                if (pn == ParameterNames.DEFINE_Value_Name_Dh15FanSpeedExVMax)
                    SpeedRatio = 100;
                if (pn == ParameterNames.DEFINE_Value_Name_Dh15FanSpeedSupVMin)
                    SpeedRatio = 130;
                if (pn == ParameterNames.DEFINE_Value_Name_Dh15FanSpeedSupVMax)
                    SpeedRatio = 130;
                if (pn == ParameterNames.DEFINE_Value_Name_Dh15FanSpeedExVMin)
                    SpeedRatio = 130;
            }
            else
            if (Is277Version && IsDh15Parameter())
            {
                if (pn == ParameterNames.DEFINE_Value_Name_Dh15FanSpeedSupVF)
                    SpeedRatio = (byte)speedRatio;
                if (pn == ParameterNames.DEFINE_Value_Name_Dh15FanSpeedExVMax)
                    SpeedRatio = 100;
                if (pn == ParameterNames.DEFINE_Value_Name_Dh15FanSpeedSupVMin)
                    SpeedRatio = 130;
                if (pn == ParameterNames.DEFINE_Value_Name_Dh15FanSpeedSupVMax)
                    SpeedRatio = 130;
                if (pn == ParameterNames.DEFINE_Value_Name_Dh15FanSpeedExVMin)
                    SpeedRatio = 130;
            }
            else
            {
                SpeedRatio = (byte)speedRatio;
            }

            // The byte 96 is the stored form of a 0.5 setback, but it is decoded as 0.5 only for
            // steps whose name contains "4". For other steps, 96 goes through the setter as a
            // whole number.
            if (autoSetback == 96 && name.Contains("4"))
            {
                AutoSetback = 0.5f;
            }
            else
            {
                AutoSetback = (byte)autoSetback;
            }
            DutyCycle = (byte)dutyCycle;
            IsEnabled = enable > 0;
            // Bounds are recomputed after the speed is set. MaxSpeedRatio and MinSpeedRatio are
            // raised here because UpadteMaxMin changes the static limits without notifying.
            UpadteMaxMin();
            RaisePropertyChanged("MaxSpeedRatio");
            RaisePropertyChanged("MinSpeedRatio");
        }

        /// <summary>
        /// True for the same five Dh15 parameters that the visibility getters and speed bounds
        /// handle specially.
        /// </summary>
        private bool IsDh15Parameter()
        {
            switch (pn)
            {
                case ParameterNames.DEFINE_Value_Name_Dh15FanSpeedSupVF:
                case ParameterNames.DEFINE_Value_Name_Dh15FanSpeedExVMax:
                case ParameterNames.DEFINE_Value_Name_Dh15FanSpeedSupVMin:
                case ParameterNames.DEFINE_Value_Name_Dh15FanSpeedSupVMax:
                case ParameterNames.DEFINE_Value_Name_Dh15FanSpeedExVMin:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// The inverse of UpdateValue: speed goes in the low byte, then setback, duty cycle and
        /// enable in the higher bytes. It reads the raw autoSetback field, so a 0.5 setback is sent
        /// as 96. The enable byte becomes exactly 1 or 0. For example, speed 100, setback 5, duty
        /// 50 and enabled pack to 0x01320564.
        /// </summary>
        public RawData GetParamData()
        {
            var rez = SpeedRatio |
                   (uint)autoSetback << 8 |
                   (uint)DutyCycle << 16 |
                   (uint)(IsEnabled ? 1 : 0) << 24;

            return RtdbDataConverter.ToRaw(rez);
        }

        /// <summary>
        /// UpadteMaxMin runs while SpeedRatio is still 0. So creating a level-2 or level-3 step
        /// resets the shared level-3 minimum or level-2 maximum to 0 until a speed is loaded.
        /// </summary>
        public FanStepViewModel(ParameterNames parName, string stepName)
        {
            pn = parName;
            name = stepName;
            UpadteMaxMin();
            RaisePropertyChanged("VisibilityNUD");
            RaisePropertyChanged("VisibilityTB");
        }

        /// <summary>
        /// Links neighbouring levels through the static bounds. A level-2 step's speed becomes the
        /// level-3 minimum, and a level-3 step's speed becomes the level-2 maximum, so each of
        /// these two levels bounds the other. All other parameters leave the bounds untouched.
        /// </summary>
        private void UpadteMaxMin()
        {
            switch (pn)
            {
                case ParameterNames.DEFINE_Value_Name_OperationPrincipleLevel2Control:
                    minspeedRatio2 = SpeedRatio;
                    break;

                case ParameterNames.DEFINE_Value_Name_OperationPrincipleLevel3Control:
                    maxspeedRatio1 = SpeedRatio;
                    break;
            }
        }

        #region View: Специфические изменения пользовательского интерфейса

        public bool IsVisible
        {
            get { return isVisible; }
            set
            {
                isVisible = value;
                RaisePropertyChanged("IsVisible");
            }
        }

        public string Name { get { return name; } }

        public ParameterNames ParamName { get { return pn; } }

        #endregion View: Специфические изменения пользовательского интерфейса

        #region Параметры

        /// <summary>
        /// Does nothing when the value is unchanged, so repeated UpdateValue calls with the same
        /// speed fire no Changed. Otherwise it updates the shared bounds, recomputes both flows and
        /// fires Changed. For example, speed 50 with a calibration reference of 300 gives Extract
        /// 150, and any fraction is truncated.
        /// </summary>
        public byte SpeedRatio
        {
            get { return speedRatio; }
            set
            {
                if (speedRatio != value)
                {
                    speedRatio = value;
                    UpadteMaxMin();
                    Extract = (uint)(SpeedRatio / 100f * RefValCalibrEx);
                    Supply = (uint)(SpeedRatio / 100f * RefValCalibrSupl);
                    RaisePropertyChanged("SpeedRatio");
                    RaisePropertyChanged("MaxSpeedRatio");
                    RaisePropertyChanged("MinSpeedRatio");
                    OnChanged();
                }
            }
        }

        /// <summary>
        /// A 0.5 setback cannot fit in the byte field, so it is stored as 96. The getter turns 96
        /// back into 0.5 only for steps whose name contains "4". Every other value is truncated to
        /// a whole byte, so 2.7 stores 2.
        /// </summary>
        public float AutoSetback
        {
            get
            {
                if (autoSetback == 96 && name.Contains("4"))
                {
                    return 0.5f;
                }
                else
                {
                    return autoSetback;
                }
            }
            set
            {
                // Steps named with "4" move in half steps at or below 1.0 and in whole steps above
                // it. Other steps always use whole steps.
                if (name.Contains("4") && value <= 1.0f)
                {
                    AutoSetbackStep = 0.5f;
                }
                else
                {
                    AutoSetbackStep = 1.0f;
                }

                // Only 0.5 has a fractional encoding, so 1.5 is raised to 2.0 rather than
                // truncated to 1 by the byte cast below.
                if (value == 1.5f)
                {
                    value = 2.0f;
                }

                if (value == 0.5f)
                {
                    autoSetback = 96;
                    // F1 makes the view show one decimal, as in 0.5, while F0 shows whole numbers.
                    sFormat = "F1";
                }
                else
                {
                    sFormat = "F0";
                    autoSetback = (byte)value;
                }

                // The speed is unchanged here, so this only refreshes Extract and Supply. The
                // sFormat and AutoSetbackStep assignments above already fired Changed twice, and
                // this setter fires it once more.
                Extract = (uint)(SpeedRatio / 100f * RefValCalibrEx);
                Supply = (uint)(SpeedRatio / 100f * RefValCalibrSupl);
                RaisePropertyChanged("AutoSetback");
                RaisePropertyChanged("ZeroIsOff");
                RaisePropertyChanged("Extract");
                RaisePropertyChanged("Supply");
                RaisePropertyChanged("SpeedRatio");
                OnChanged();
            }
        }

        /// <summary>
        /// Без остальных свойств модели
        /// </summary>
        public uint RefValCalibrEx
        {
            get => refValCalibrEx;
            // Only Extract depends on this reference, just as only Supply depends on
            // RefValCalibrSupl. Neither setter fires Changed, so a calibration change is not
            // reported as an edit of the step.
            set
            {
                if (refValCalibrEx != value)
                {
                    refValCalibrEx = value;
                    Extract = (uint)(SpeedRatio / 100f * refValCalibrEx);
                }
            }
        }

        /// <summary>
        /// Без остальных свойств модели
        /// </summary>
        public uint RefValCalibrSupl
        {
            get => refValCalibrSupl;
            set
            {
                if (refValCalibrSupl != value)
                {
                    refValCalibrSupl = value;
                    Supply = (uint)(SpeedRatio / 100f * refValCalibrSupl);
                }
            }
        }

        /// <summary>
        /// В процентах speed * calibr
        /// </summary>
        public uint Extract
        {
            get => extract;
            set
            {
                if (extract != value)
                {
                    extract = value;
                    RaisePropertyChanged("Extract");
                }
            }
        }

        /// <summary>
        /// В процентах speed * calibr
        /// </summary>
        public uint Supply
        {
            get => supply;
            set
            {
                if (supply != value)
                {
                    supply = value;
                    RaisePropertyChanged("Supply");
                }
            }
        }

        /// <summary>
        /// Unlike SpeedRatio, this setter and the ones below raise notifications and fire Changed
        /// even when given the same value.
        /// </summary>
        public string sFormat
        {
            get { return sformat; }
            set
            {
                sformat = value;
                RaisePropertyChanged("sFormat");
                OnChanged();
            }
        }

        public float AutoSetbackStep
        {
            get { return autoSetbackStep; }
            set
            {
                autoSetbackStep = value;
                RaisePropertyChanged("AutoSetbackStep");
                OnChanged();
            }
        }

        public byte DutyCycle
        {
            get { return dutyCycle; }
            set
            {
                dutyCycle = value;
                RaisePropertyChanged("DutyCycle");
                OnChanged();
            }
        }

        public bool IsEnabled
        {
            get { return enable; }
            set
            {
                enable = value;
                RaisePropertyChanged("IsEnabled");
                OnChanged();
            }
        }

        public bool IsEditable { get; set; }

        #endregion Параметры

        /// <summary>
        /// Raised with the step as its argument by every setter of a packed setting, and also by
        /// sFormat and AutoSetbackStep.
        /// </summary>
        public event Action<FanStepViewModel> Changed;

        private void OnChanged()
        {
            // Copying the delegate first means that a handler removed between the null check and
            // the call cannot cause a NullReferenceException.
            var eh = Changed;
            if (eh != null)
            {
                eh(this);
            }
        }

        /// <summary>
        /// Sets the shared night-cooling maximum, which the four Dh15 parameters other than SupVF
        /// also use. Values above 255 are clamped to 255 and negative values are ignored. Only
        /// SpeedRatio is raised, not MaxSpeedRatio.
        /// </summary>
        public void UpdateMax4(int value)
        {
            if (value >= 0 && value <= 255)
            {
                maxspeedRatio4 = (uint)value;
                RaisePropertyChanged("SpeedRatio");
            }
            if (value > 255)
            {
                maxspeedRatio4 = 255;
                RaisePropertyChanged("SpeedRatio");
            }
        }

        /// <summary>
        /// Sets the shared level-2 minimum for values 0 to 255 and ignores anything else. If the
        /// new minimum exceeds the level-2 maximum, that maximum and the level-3 minimum are raised
        /// to it, and the level-3 maximum too if needed. For example, min 120 with both maxima at
        /// 100 gives level-2 max 120, level-3 min 120 and level-3 max 120.
        /// </summary>
        public void UpdateMin1(int value)
        {
            if (value >= 0 && value <= 255)
            {
                minspeedRatio1 = (uint)value;
                if (minspeedRatio1 > maxspeedRatio1)
                {
                    maxspeedRatio1 = minspeedRatio1;
                    minspeedRatio2 = maxspeedRatio1;
                    if (maxspeedRatio1 > maxspeedRatio2)
                    {
                        maxspeedRatio2 = minspeedRatio2;
                    }
                }
                RaisePropertyChanged("SpeedRatio");
            }
        }

        /// <summary>
        /// Backing bytes in the same layout as the packed word; autoSetback holds 96 for a 0.5
        /// setback.
        /// </summary>
        private byte speedRatio, autoSetback, dutyCycle;

        private bool enable;

        private uint extract, supply;
        private float autoSetbackStep = 1.0f;
        private string sformat = "F0";

        /// <summary>
        /// Plain fields with no change notification. Set them before UpdateValue and before the
        /// view reads the visibility properties, because changing them later raises nothing.
        /// </summary>
        public bool IsOldVersion = false;

        public bool Is277Version = false;
        private readonly string name;
        private readonly ParameterNames pn;
        private bool isVisible;

        /// <summary>
        /// 2.7.6 Характеристики вентиляторов: DEFINE_Value_Name_Calibration_Extract,
        /// Дополнительный параметр для вычисления отображаемое значения производительности
        /// </summary>
        private uint refValCalibrEx;

        /// <summary>
        /// 2.7.6 Характеристики вентиляторов: DEFINE_Value_Name_Calibration_Supply,
        /// Дополнительный параметр для вычисления отображаемое значения производительности
        /// </summary>
        private uint refValCalibrSupl;
    }
}
