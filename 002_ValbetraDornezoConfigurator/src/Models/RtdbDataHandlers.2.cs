/*
 * Handlers that turn raw unsigned-integer RTDB rows into typed values for the configurator. Each
 * handler registers its rows with the base class. Most override OnChanged to read the rows, cache
 * a derived value and then call the base OnChanged, and GetValue hands that cached value back.
 * Until the first change, cached values keep their field defaults. Serial-number parsing and
 * formatting depend on a static customer ID shared by all instances, so it should be set before
 * any of those calls.
 */
using System;
using Valbetra.Dornezo.Core;
using Valbetra.Dornezo.Core.Containers;
using Valbetra.Dornezo.Rtdb;

namespace Valbetra.Dornezo.Configurator.Models
{
    public class SystemComponentsRtdbDataHandler : RtdbDataHandler
    { 
        public SystemComponentsRtdbDataHandler(UIntRtdbRow row)
            : base(row)
        {
        }

        uint components;
        uint val;
        public uint Value { get { return this.val; } }

        protected override void OnChanged(IRtdbRow sender)
        {
            this.val = ((UIntRtdbRow)sender).Data;
            // Only the low 16 bits are kept as the component mask; for example, a row value of
            // 0x03010005 gives components 0x0005.
            this.components = val & 0xffff;
            base.OnChanged(sender);
        }

        protected override object GetValue()
        {
            return this.val;
        }

        public bool CheckComponent(BoardComponents bc)
        {
            // True when any bit of the requested component flag is present in the mask; a flag
            // combining several bits passes if just one of them is set.
            return (this.components & (uint)bc) != 0;
        }
    }

    public class SystemNumberRtdbDataHandler : RtdbDataHandler
    {
        readonly UIntRtdbRow h;
        readonly UIntRtdbRow l;
        public SystemNumberRtdbDataHandler(UIntRtdbRow high, UIntRtdbRow low)
            : base(high, low)
        {
            this.h = high;
            this.l = low;
            // Fills FormatedValue before the first change, formatted with whatever customer ID is
            // set at construction time.
            this.formVal = ToFormatString(0uL);
        }
        ulong val;

        private static uint customerID;
        public static uint CustomerID
        {
            get { return SystemNumberRtdbDataHandler.customerID; }
            set { SystemNumberRtdbDataHandler.customerID = value; }
        }
        private static uint bypassState;
        public static uint BypassState
        {
            get { return SystemNumberRtdbDataHandler.bypassState; }
            set { SystemNumberRtdbDataHandler.bypassState = value; }
        }


        public ulong Value { get { return this.val; } }

        private string formVal;
        public string FormatedValue { get { return this.formVal; } }
        
        public const string ValueFormatForGui = "{0:D16}";
        public const string ValueFormatForGuiCustomer2 = "3730-{0}-{1}-7738{2}";

        protected override void OnChanged(IRtdbRow sender)
        {
            // Both rows are read on every change, whichever one fired. They are widened before
            // shifting because a shift of a uint by 32 has its count masked to zero in C#.
            var h = (ulong)this.h.Data;
            var l = (ulong)this.l.Data;
            // Builds the value from high and low words; for example, high=1 and low=2 gives
            // 4294967298.
            this.val = h << 32 | l;
            this.formVal = ToFormatString(val);
            base.OnChanged(sender);
        }

        protected override object GetValue()
        {
            return this.val;
        }

        public static ulong ConvertToLong(string strSerialNumber)
        {
            // The customer-2 text layout "3730-AAA-BBBBBB-7738CCCCCC" keeps digits at offsets 5–7,
            // 9–14 and 20–25. Joining those 15 digits reverses ToFormatString. Input that is too
            // short throws from Substring, and non-digit input throws from Convert.
            if (SystemNumberRtdbDataHandler.customerID == 2)
            {
                string bufValue = strSerialNumber.Substring(5, 3) + strSerialNumber.Substring(9, 6) + strSerialNumber.Substring(20, 6);
                return Convert.ToUInt64(bufValue);
                
            }
            else
            {
                return Convert.ToUInt64(strSerialNumber);
            }
        }

        public static string ToFormatString(ulong target)
        {
            if (SystemNumberRtdbDataHandler.customerID == 2)
            {
                // D16 pads to at least 16 digits, and the last 15 are split into groups of 3, 6
                // and 6, so higher digits are dropped. For example, 123456789012345 becomes
                // "0123456789012345" and then "3730-123-456789-7738012345".
                var bufVal = string.Format(ValueFormatForGui, target);
                var value4_6 = bufVal.Substring(bufVal.Length - 6, 6);
                var value7_12 = bufVal.Substring(bufVal.Length - 12, 6);

                var value13_15 = bufVal.Substring(bufVal.Length - 15, 3);
                string resultValue2 = string.Format(ValueFormatForGuiCustomer2, value13_15,value7_12, value4_6); ;
                return resultValue2;
            }
            else
            {
                return string.Format(ValueFormatForGui, target);
            }
        }
    }

    public class SystemIdRtdbDataHandler : SystemComponentsRtdbDataHandler
    {
        public SystemIdRtdbDataHandler(UIntRtdbRow row)
            : base(row)
        { 
        }

        int boardSystems;

        public int BoardSystems { get { return this.boardSystems; } }

        protected override void OnChanged(IRtdbRow sender)
        {
            // Takes the top byte (bits 24–31); for example, 0x03010005 gives 3. It is set before
            // the base call, so the component mask and the base notification follow it.
            byte systems = (byte)((((UIntRtdbRow)sender).Data >> 24));
            this.boardSystems = systems;
            base.OnChanged(sender);
        }

    }

    public class MacAddressRtdbDataHandler : RtdbDataHandler
    {
        readonly UIntRtdbRow high;
        readonly UIntRtdbRow low;

        /// <summary>
        /// Parameters come low first, but Value stores the high word as First and the low word as
        /// Second.
        /// </summary>
        public MacAddressRtdbDataHandler(UIntRtdbRow low, UIntRtdbRow high)
            : base(low, high)
        {
            this.low = low;
            this.high = high;
        }

        Pair<uint, uint> val;

        public Pair<uint, uint> Value { get { return this.val; } }

        protected override void OnChanged(IRtdbRow sender)
        {
            // Both rows are re-read on every change, so the pair always reflects their current
            // data.
            this.val = new Pair<uint, uint> { First = this.high.Data, Second = this.low.Data };
            base.OnChanged(sender);
        }

        protected override object GetValue()
        {
            return this.val;
        }
    }

    public class StringRtdbDataHandler : RtdbDataHandler
    {
        readonly uint[] buffer;
        readonly UIntRtdbRow[] rawChars;

        string val;

        public string Value { get { return this.val; } }

        protected override void OnChanged(IRtdbRow sender)
        {
            // Copies each raw row into the buffer in order, so rawChars must hold at least as many
            // rows as the buffer has slots.
            for (int i = 0; i < this.buffer.Length; i++)
            {
                buffer[i] = this.rawChars[i].Data;
            }
            this.val = RtdbDataConverter.ToUtf8String(buffer);
            base.OnChanged(sender);
        }

        protected override object GetValue()
        {
            return this.val;
        }
    }

    public class UIntRtdbDataHandler : RtdbDataHandler
    {
        uint val;
        uint def;

        public UIntRtdbDataHandler(UIntRtdbRow row)
            : base(row)
        {
            // The default comes from the row configuration once, at construction; later changes
            // only update Value.
            this.def = row.Config.Def;
        }

        public uint Def { get { return this.def; } }
        public uint Value { get { return this.val; } }

        protected override void OnChanged(IRtdbRow sender)
        {
            this.val = ((UIntRtdbRow)sender).Data;
            base.OnChanged(sender);
        }

        protected override object GetValue()
        {
            return this.val;
        }
    }

    public class VocSetpointRtdbDataHandler : RtdbDataHandler
    {
        readonly UIntRtdbRow u1;
        readonly UIntRtdbRow u2;
        readonly UIntRtdbRow u3;
        readonly UIntRtdbRow e1;
        readonly UIntRtdbRow e2;
        readonly UIntRtdbRow e3;

        public VocSetpointRtdbDataHandler(UIntRtdbRow u1, UIntRtdbRow u2, UIntRtdbRow u3, UIntRtdbRow e1, UIntRtdbRow e2, UIntRtdbRow e3)
            : base(u1, u2, u3, e1, e2, e3)
        {
            this.u1 = u1;
            this.u2 = u2;
            this.u3 = u3;
            this.e1 = e1;
            this.e2 = e2;
            this.e3 = e3;
        }

        /// <summary>
        /// No single value exists for this handler; callers must use the six PPM properties
        /// instead.
        /// </summary>
        protected override object GetValue()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// These properties read the row data live, with no caching through OnChanged.
        /// </summary>
        public uint PPM1Unit { get { return this.u1.Data; } }
        public uint PPM2Unit { get { return this.u2.Data; } }
        public uint PPM3Unit { get { return this.u3.Data; } }
        public uint PPM1External { get { return this.e1.Data; } }
        public uint PPM2External { get { return this.e2.Data; } }
        public uint PPM3External { get { return this.e3.Data; } }
    }

    /// <summary>
    /// Immutable pairing of a board number and display name; both are set only by the constructor.
    /// </summary>
    public class BoardSystem
    {
        public BoardSystem(int id, string name)
        {
            BoardId = id;
            BoardName = name;
        }
        public int BoardId
        {
            get;
            private set;
        }
        public string BoardName
        {
            get;
            private set;
        }
    }
}
