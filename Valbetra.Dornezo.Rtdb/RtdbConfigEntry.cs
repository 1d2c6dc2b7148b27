/*
 * Describes one database parameter as an immutable record: its name, whether it may be written,
 * the tag of its carried type, and a default with lower and upper limits of the same type. Each
 * concrete entry fixes the type tag from its generic argument, so uint, int and float entries
 * report UInt, Int and Float respectively, and the caller chooses only the class.
 */
namespace Valbetra.Dornezo.Rtdb
{
    /// <summary>
    /// A schema entry with its typed default and limits.
    /// </summary>
    public abstract class RtdbConfigEntry<T> : IRtdbConfigEntry
    {
        /// <summary>
        /// All six values are stored as given; nothing checks that min is not above max or that def
        /// lies between them.
        /// </summary>
        protected RtdbConfigEntry(ParameterNames parameter, ParameterAccess access, ParameterTypes type, T def, T min, T max)
        {
            Parameter = parameter;
            Access = access;
            Type = type;
            Def = def;
            Min = min;
            Max = max;
        }

        public ParameterNames Parameter { get; }

        public ParameterAccess Access { get; }

        public ParameterTypes Type { get; }

        public T Def { get; }

        public T Min { get; }

        public T Max { get; }
    }

    public class UIntRtdbConfigEntry : RtdbConfigEntry<uint>
    {
        public UIntRtdbConfigEntry(ParameterNames parameter, ParameterAccess access, uint def, uint min, uint max)
            : base(parameter, access, ParameterTypes.UInt, def, min, max)
        {
        }
    }

    public class IntRtdbConfigEntry : RtdbConfigEntry<int>
    {
        public IntRtdbConfigEntry(ParameterNames parameter, ParameterAccess access, int def, int min, int max)
            : base(parameter, access, ParameterTypes.Int, def, min, max)
        {
        }
    }

    public class FloatRtdbConfigEntry : RtdbConfigEntry<float>
    {
        public FloatRtdbConfigEntry(ParameterNames parameter, ParameterAccess access, float def, float min, float max)
            : base(parameter, access, ParameterTypes.Float, def, min, max)
        {
        }
    }
}
