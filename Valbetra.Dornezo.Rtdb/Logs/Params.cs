using Valbetra.Dornezo.Rtdb.Models;

namespace Valbetra.Dornezo.Rtdb.Logs
{
    /// <summary>
    /// An integer log value, kept raw.
    /// </summary>
    public class UIntParam
    {
        public UIntParam(ushort value, ParameterNames name)
        {
            Value = value;
            Name = name;
        }

        public UIntParam(RawData value, ParameterNames name)
        {
            Value = value.RawValue;
            Name = name;
        }

        /// <summary>
        /// A value that arrives already converted, rounded to the nearest whole number.
        /// </summary>
        public UIntParam(double value, ParameterNames name)
        {
            Value = value <= 0 ? 0u : (uint)(value + 0.5);
            Name = name;
        }

        public ParameterNames Name { get; }

        public uint Value { get; }
    }

    /// <summary>
    /// A log value in engineering units: temperatures in °C, pressure inputs in volts,
    /// tachometers in rpm.
    /// </summary>
    public class FloatParam
    {
        /// <summary>
        /// Full scale of the 12-bit pressure inputs.
        /// </summary>
        private const float AdcVolts = 3.3f;
        private const float AdcSteps = 4095f;

        /// <summary>
        /// A 16-bit log word: temperatures are signed tenths of a degree (0xFF38 is -20.0),
        /// pressure inputs are ADC steps and tachometers are rpm.
        /// </summary>
        public FloatParam(ushort value, ParameterNames name)
        {
            Name = name;
            switch (name)
            {
                case ParameterNames.RamIdxT1:
                case ParameterNames.RamIdxT2:
                case ParameterNames.RamIdxT3:
                case ParameterNames.RamIdxT4:
                case ParameterNames.RamIdxT5:
                    Value = (short)value / 10f;
                    break;
                case ParameterNames.HALPressIN1:
                case ParameterNames.HALPressIN2:
                    Value = value * AdcVolts / AdcSteps;
                    break;
                default:
                    Value = value;
                    break;
            }
        }

        /// <summary>
        /// A live database value, carried as IEEE-754 single bits like the database's float rows.
        /// </summary>
        public FloatParam(RawData value, ParameterNames name)
        {
            Name = name;
            Value = RtdbDataConverter.ToFloat(value);
        }

        /// <summary>
        /// A value that arrives already converted.
        /// </summary>
        public FloatParam(double value, ParameterNames name)
        {
            Name = name;
            Value = (float)value;
        }

        public ParameterNames Name { get; }

        public float Value { get; }
    }
}
