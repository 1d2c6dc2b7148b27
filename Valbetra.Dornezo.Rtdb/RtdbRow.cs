/*
 * Holds the current value of one parameter, typed by its schema entry. A row starts at its entry's
 * default. SetRaw, callable only inside the assembly, passes the raw 32 bits to the subclass's
 * Decode and then raises Changed. The unsigned row keeps the bits as they are, the signed row
 * reinterprets them as two's complement, and the float row reads them as IEEE-754 bits through
 * RtdbDataConverter.ToFloat. Data seen through IRtdbRow is boxed, so code that knows the row type
 * can read the typed Data instead.
 */
using System;
using Valbetra.Dornezo.Rtdb.Models;

namespace Valbetra.Dornezo.Rtdb
{
    /// <summary>
    /// Common part of the typed rows. The typed rows decode the raw value their own way.
    /// </summary>
    public abstract class RtdbRow : IRtdbRow
    {
        private readonly IRtdbConfigEntry _config;

        protected RtdbRow(IRtdbConfigEntry config)
        {
            _config = config;
        }

        public event Action<IRtdbRow> Changed;

        public ParameterNames Name => _config.Parameter;

        IRtdbConfigEntry IRtdbRow.Config => _config;

        object IRtdbRow.Data => GetData();

        protected abstract object GetData();

        /// <summary>
        /// Stores a raw value read from the board and raises Changed.
        /// </summary>
        internal void SetRaw(RawData raw)
        {
            // Decode runs before Changed, so handlers already see the new value. Changed fires on
            // every call, even when the value has not changed.
            Decode(raw);
            Changed?.Invoke(this);
        }

        protected abstract void Decode(RawData raw);
    }

    public class UIntRtdbRow : RtdbRow
    {
        public UIntRtdbRow(UIntRtdbConfigEntry config)
            : base(config)
        {
            Config = config;
            Data = config.Def;
        }

        public UIntRtdbConfigEntry Config { get; }

        public uint Data { get; private set; }

        protected override object GetData()
        {
            return Data;
        }

        protected override void Decode(RawData raw)
        {
            Data = raw.RawValue;
        }
    }

    public class IntRtdbRow : RtdbRow
    {
        public IntRtdbRow(IntRtdbConfigEntry config)
            : base(config)
        {
            Config = config;
            Data = config.Def;
        }

        public IntRtdbConfigEntry Config { get; }

        public int Data { get; private set; }

        protected override object GetData()
        {
            return Data;
        }

        protected override void Decode(RawData raw)
        {
            // unchecked keeps the bit pattern instead of throwing in a checked context; for
            // example, raw 0xFFFFFFFE becomes -2.
            Data = unchecked((int)raw.RawValue);
        }
    }

    public class FloatRtdbRow : RtdbRow
    {
        public FloatRtdbRow(FloatRtdbConfigEntry config)
            : base(config)
        {
            Config = config;
            Data = config.Def;
        }

        public FloatRtdbConfigEntry Config { get; }

        public float Data { get; private set; }

        protected override object GetData()
        {
            return Data;
        }

        protected override void Decode(RawData raw)
        {
            Data = RtdbDataConverter.ToFloat(raw);
        }
    }
}
