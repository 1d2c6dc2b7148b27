/*
 * Tracks one unsigned RTDB row and exposes its live data and its configured default, both read as
 * BoardBusinessLogicStates, updating both each time the row reports a change.
 */
using Valbetra.Dornezo.Rtdb;

namespace Valbetra.Dornezo.Configurator.Models
{
    public class BusinessLogicStateRtdbDataHandler : RtdbDataHandler
    {
        public BoardBusinessLogicStates Def { get; private set; }

        public BoardBusinessLogicStates Value { get; private set; }

        public BusinessLogicStateRtdbDataHandler(UIntRtdbRow row)
            : base(row)
        { }

        protected override object GetValue()
        {
            return Value;
        }

        protected override void OnChanged(IRtdbRow sender)
        {
            // Both values go through int before the enum cast. Def is only set here, not in the
            // constructor, so it holds the enum's zero value until the first change.
            Value = (BoardBusinessLogicStates)(int)((UIntRtdbRow)sender).Data;
            Def = (BoardBusinessLogicStates)(int)((UIntRtdbRow)sender).Config.Def;
            base.OnChanged(sender);
        }
    }
}
