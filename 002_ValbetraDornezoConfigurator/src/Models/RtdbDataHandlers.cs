/*
 * These handlers turn raw UIntRtdbRow words into typed values for the configurator. Each one
 * passes its rows to the RtdbDataHandler base, and the base then calls OnChanged. Each OnChanged
 * override re-reads the rows it needs, rebuilds the typed Value (declared with new to hide the
 * base member), and ends by calling base.OnChanged. GetValue returns that value boxed as object.
 * Until the first OnChanged, every computed property keeps its default, except where the
 * constructor sets one explicitly.
 */
using System;
using Valbetra.Dornezo.Core.Containers;
using Valbetra.Dornezo.Rtdb;

namespace Valbetra.Dornezo.Configurator.Models {
    /// <summary>
    ///     位图数据控制器
    /// </summary>
    public class ActiveComponetsRtdbDataHandler : RtdbDataHandler {
        /// <summary>
        /// Def is copied from the row's config once here and never refreshed. BoolRtdbDataHandler,
        /// by contrast, recomputes its Def on every change.
        /// </summary>
        public ActiveComponetsRtdbDataHandler(UIntRtdbRow row) : base(new IRtdbRow[] { row }) {
            Def = row.Config.Def;
        }

        /// <summary>
        ///     Value
        /// </summary>
        public new Components Value => (Components)_val;

        public uint Def { get; }

        /// <summary>
        ///     配置配件检测
        /// </summary>
        /// <param name="bc"></param>
        /// <returns></returns>
        public bool CheckComponent(Components bc) {
            // Any shared bit makes this true. For example, with _val 0b0101, a bc of 0b0110
            // returns true because bit 2 overlaps.
            return (_val & (uint)bc) != 0;
        }

        /// <summary>
        /// This returns the raw uint rather than the Components cast that Value exposes.
        /// </summary>
        protected override object GetValue() {
            return _val;
        }

        private uint _val;
        protected override void OnChanged(IRtdbRow sender) {
            // The sender is assumed to be a UIntRtdbRow; any other row type would throw
            // InvalidCastException here.
            _val = ((UIntRtdbRow) sender).Data;
            base.OnChanged(sender);
        }
    }

    public class BoolRtdbDataHandler : RtdbDataHandler {
        private readonly Func<uint, bool> _conv;

        /// <summary>
        /// The converter maps a raw word to bool. It is applied to both the live data and the
        /// configured default.
        /// </summary>
        public BoolRtdbDataHandler(UIntRtdbRow row, Func<uint, bool> converter) : base(new IRtdbRow[] { row }) {
            _conv = converter;
        }

        /// <summary>
        ///     Def
        /// </summary>
        public bool Def { get; private set; }

        /// <summary>
        ///     Value
        /// </summary>
        public new bool Value { get; private set; }

        protected override object GetValue() {
            return Value;
        }

        protected override void OnChanged(IRtdbRow sender) {
            Value = _conv(((UIntRtdbRow) sender).Data);
            // Def is only filled in here, so it reads false until the first change arrives.
            Def = _conv(((UIntRtdbRow)sender).Config.Def);
            base.OnChanged(sender);
        }
    }

    public class Co2VocRtdbDataHandler : RtdbDataHandler {
        private readonly UIntRtdbRow _co2;
        private readonly UIntRtdbRow _voc;

        public Co2VocRtdbDataHandler(UIntRtdbRow co2, UIntRtdbRow voc) : base(new IRtdbRow[]{co2, voc}) {
            _co2 = co2;
            _voc = voc;
        }

        public bool IsCo2 { get; private set; }

        public bool IsVoc => !IsCo2;

        protected override object GetValue() {
            return IsCo2;
        }

        protected override void OnChanged(IRtdbRow sender) {
            // The comparison is strict, so equal readings count as VOC. For example, co2=5 and
            // voc=5 give IsCo2 false and IsVoc true.
            IsCo2 = _co2.Data > _voc.Data;
            base.OnChanged(sender);
        }
    }

    public class FilterRtdbDataHandler : RtdbDataHandler {
        private readonly UIntRtdbRow _filterAlarm;
        private readonly UIntRtdbRow _filterDirtinessDegree;
        private readonly UIntRtdbRow _filterPeriod;
        private readonly UIntRtdbRow _filterTime;

        public FilterRtdbDataHandler(UIntRtdbRow filterPeriod, UIntRtdbRow filterTime,
            UIntRtdbRow filterDirtinessDegree, UIntRtdbRow filterAlarm) : base(new IRtdbRow[]{filterPeriod, filterTime, filterDirtinessDegree, filterAlarm})
        {
            _filterPeriod = filterPeriod;
            _filterTime = filterTime;
            _filterDirtinessDegree = filterDirtinessDegree;
            _filterAlarm = filterAlarm;
        }

        /// <summary>
        ///     IsFilterClog
        /// </summary>
        public bool IsFilterClog { get; private set; }

        /// <summary>
        ///     Value
        /// </summary>
        public new ViewModels.PollutionLevels Value { get; private set; }

        /// <summary>
        ///     填充周期
        /// </summary>
        public uint Period { get; private set; }

        /// <summary>
        ///     工作时间
        /// </summary>
        public uint Time { get; private set; }

        protected override object GetValue() {
            return Value;
        }

        /// <summary>
        /// All four rows are handed to the base and all four are read here on each
        /// call. The cast accepts any number, including ones with no named PollutionLevels member.
        /// </summary>
        protected override void OnChanged(IRtdbRow sender) {
            Value = (ViewModels.PollutionLevels)_filterDirtinessDegree.Data;
            Period = _filterPeriod.Data;
            Time = _filterTime.Data;
            // Any nonzero alarm word is treated as clogged, not just 1.
            IsFilterClog = _filterAlarm.Data != 0;
            base.OnChanged(sender);
        }
    }

    public class MacAddressRtdbDataHandler : RtdbDataHandler {
        private readonly UIntRtdbRow _high;
        private readonly UIntRtdbRow _low;

        public MacAddressRtdbDataHandler(UIntRtdbRow low, UIntRtdbRow high) : base(new IRtdbRow[]{low, high}) {
            _low = low;
            _high = high;
        }

        /// <summary>
        ///     Value
        /// </summary>
        public new Pair<uint, uint> Value { get; private set; }

        protected override object GetValue() {
            return Value;
        }

        protected override void OnChanged(IRtdbRow sender) {
            // First holds the high word and Second the low word, even though the constructor takes
            // the low row first.
            Value = new Pair<uint, uint> { First = _high.Data, Second = _low.Data };
            base.OnChanged(sender);
        }
    }

    public class StringRtdbDataHandler : RtdbDataHandler {
        private readonly uint[] _buffer;
        private readonly UIntRtdbRow[] _rawChars;

        public StringRtdbDataHandler(params UIntRtdbRow[] rawChars)
            : base(rawChars) {
            _rawChars = rawChars;
            // The buffer is allocated once at the row count and overwritten on every change rather
            // than reallocated.
            _buffer = new uint[rawChars.Length];
        }

        /// <summary>
        ///     Value
        /// </summary>
        public new string Value { get; private set; }

        protected override object GetValue() {
            return Value;
        }

        protected override void OnChanged(IRtdbRow sender) {
            // Every row is re-read regardless of which one changed. The order of the constructor
            // arguments sets the order of the words given to the converter.
            for (var i = 0; i < _buffer.Length; i++) {
                _buffer[i] = _rawChars[i].Data;
            }

            Value = RtdbDataConverter.ToUtf8String(_buffer);
            base.OnChanged(sender);
        }
    }

    public class SwitchAorBRtdbDataHandler : RtdbDataHandler {
        private readonly UIntRtdbRow _left;
        private readonly UIntRtdbRow _right;

        public SwitchAorBRtdbDataHandler(UIntRtdbRow halLeft, UIntRtdbRow halRight) : base(new IRtdbRow[]{halLeft, halRight}) {
            _left = halLeft;
            _right = halRight;
        }

        /// <summary>
        ///     Left
        /// </summary>
        public bool Left { get; private set; }

        /// <summary>
        ///     Right
        /// </summary>
        public bool Right { get; private set; }

        /// <summary>
        ///     Value
        /// </summary>
        public new SwicthAorBState Value { get; private set; }

        protected override object GetValue() {
            return Value;
        }

        protected override void OnChanged(IRtdbRow sender) {
            Left = _left.Data != 0;
            Right = _right.Data != 0;

            var value = SwicthAorBState.None;

            // The left sensor maps to PositionB and the right one to PositionA. Both active gives
            // PositionA|PositionB; neither gives None.
            if (Left)
                value |= SwicthAorBState.PositionB;

            if (Right)
                value |= SwicthAorBState.PositionA;

            Value = value;
            base.OnChanged(sender);
        }
    }

    public class SystemComponentsRtdbDataHandler : RtdbDataHandler {
        private uint _components;

        public SystemComponentsRtdbDataHandler(UIntRtdbRow row) : base(new IRtdbRow[] { row }) {
            Def = row.Config.Def;
        }

        public uint Def { get; }

        /// <summary>
        ///     Value
        /// </summary>
        public new uint Value { get; private set; }

        public bool CheckComponent(BoardComponents bc) {
            return (_components & (uint)bc) != 0;
        }

        protected override object GetValue() {
            return Value;
        }

        protected override void OnChanged(IRtdbRow sender) {
            Value = ((UIntRtdbRow) sender).Data;
            // Only the low 16 bits feed CheckComponent, while Value keeps all 32. For example,
            // 0x00030005 gives _components 0x0005.
            _components = Value & 0xFFFF;
            base.OnChanged(sender);
        }
    }

    public class SystemNumberRtdbDataHandler : RtdbDataHandler {
        /// <summary>
        /// D16 zero-pads to at least 16 digits; for example, 42 becomes "0000000000000042".
        /// </summary>
        public const string ValueFormatForGui = "{0:D16}";
        public const string ValueFormatForGuiCustomer2 = "3730-{0}-{1}-7738{2}";

        private readonly UIntRtdbRow h;
        private readonly UIntRtdbRow l;

        public SystemNumberRtdbDataHandler(UIntRtdbRow high, UIntRtdbRow low) : base(new IRtdbRow[]{high, low}) {
            h = high;
            l = low;

            // FormatedValue starts as formatted zero, using whatever CustomerID is set at
            // construction time.
            FormatedValue = ToFormatString(0u);
        }

        public string FormatedValue { get; private set; }

        /// <summary>
        /// Both properties are static, so every instance and both static methods share them.
        /// Changing CustomerID changes the output format of all later conversions.
        /// </summary>
        public static uint BypassState { get; set; }
        public static uint CustomerID { get; set; }

        /// <summary>
        ///     Value
        /// </summary>
        public new ulong Value { get; private set; }

        /// <summary>
        /// For customer 2 the input must follow the ValueFormatForGuiCustomer2 layout. The three
        /// digit groups sit at indices 5–7, 9–14 and 20–25, and are joined in that order into 15
        /// digits. For example, "3730-123-456789-7738012345" becomes 123456789012345. A shorter
        /// string makes Substring throw, and any non-digit text makes Convert.ToUInt64 throw.
        /// </summary>
        public static ulong ConvertToLong(string strSerialNumber) {
            if (CustomerID == 2) {
                var strMidNumber = strSerialNumber.Substring(5, 3); 
                var strXNumber = strSerialNumber.Substring(9, 6);
                var strYNumber = strSerialNumber.Substring(20, 6);

                return Convert.ToUInt64($"{strMidNumber}{strXNumber}{strYNumber}");
            }

            return Convert.ToUInt64(strSerialNumber);
        }

        public static string ToFormatString(ulong target) {
            if (CustomerID == 2) {
                // The last 15 digits of the padded number are split into a 3-digit group, then two
                // 6-digit groups. For example, 123456789012345 pads to "0123456789012345", giving
                // mid "123", Y "456789" and X "012345". The result is
                // "3730-123-456789-7738012345", which ConvertToLong reads back to the same number.
                var strSerialNumber = $"{string.Format(ValueFormatForGui, target)}"; 
                var strXNumber = strSerialNumber.Substring(strSerialNumber.Length - 6, 6);
                var strYNumber = strSerialNumber.Substring(strSerialNumber.Length - 12, 6);
                var strMidNumber = strSerialNumber.Substring(strSerialNumber.Length - 15, 3);
                
                return $"{string.Format(ValueFormatForGuiCustomer2, strMidNumber, strYNumber, strXNumber)}";
            }

            // For customers other than 2, the number is simply zero-padded to 16 digits.
            return $"{string.Format(ValueFormatForGui, target)}";
        }

        protected override object GetValue() {
            return Value;
        }

        protected override void OnChanged(IRtdbRow sender) {
            var highPart = (ulong)h.Data;
            var lowPart = (ulong)l.Data;

            // The high word is shifted into the upper 32 bits and the low word is ORed in. For
            // example, h=1 and l=2 give 4294967298.
            Value = highPart << 32 | lowPart;
            FormatedValue = ToFormatString(Value);
            
            base.OnChanged(sender);
        }
    }
}
