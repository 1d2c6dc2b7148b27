namespace Valbetra.Dornezo.Rtdb.Models
{
    /// <summary>
    /// The 32 raw bits of one parameter, carried by the board in two 16-bit registers: Low in the
    /// first, High in the second.
    /// </summary>
    public struct RawData
    {
        public RawData(uint raw)
        {
            RawValue = raw;
        }

        /// <summary>
        /// Keeps the bit pattern, so -1 gives 0xFFFFFFFF.
        /// </summary>
        public RawData(int raw)
        {
            RawValue = unchecked((uint)raw);
        }

        public RawData(ushort high, ushort low)
        {
            RawValue = ((uint)high << 16) | low;
        }

        public uint RawValue { get; }

        public ushort High => (ushort)(RawValue >> 16);

        public ushort Low => (ushort)(RawValue & 0xFFFF);

        public override string ToString()
        {
            return RawValue.ToString();
        }
    }
}
