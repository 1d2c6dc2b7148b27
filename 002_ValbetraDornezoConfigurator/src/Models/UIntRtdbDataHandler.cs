/*
 * Wraps one unsigned RTDB row. Def is copied once from the row's config in the constructor, while
 * Value is refreshed from the row's data on each change before Changed is raised.
 */
using Valbetra.Dornezo.Rtdb;

namespace Valbetra.Dornezo.Configurator.Models
{
    public class UIntRtdbDataHandler : RtdbDataHandler
    {
        public uint Def { get; }

        public uint Value { get; private set; }

        public UIntRtdbDataHandler(UIntRtdbRow row)
            : base(row)
        {
            Def = row.Config.Def;
        }

        protected override object GetValue()
        {
            return Value;
        }

        protected override void OnChanged(IRtdbRow sender)
        {
            // Value stays 0 until the row first reports a change.
            Value = ((UIntRtdbRow) sender).Data;
            base.OnChanged(sender);
        }
    }
}
