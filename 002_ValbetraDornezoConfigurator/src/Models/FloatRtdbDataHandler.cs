/*
 * Wraps one float RTDB row. Def is copied once from the row's config in the constructor, while
 * Value is refreshed from the row's data on each change before Changed is raised.
 */
using Valbetra.Dornezo.Rtdb;

namespace Valbetra.Dornezo.Configurator.Models
{
    public class FloatRtdbDataHandler : RtdbDataHandler
    {
        public float Def { get; }

        public float Value { get; private set; }

        public FloatRtdbDataHandler(FloatRtdbRow row)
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
            Value = ((FloatRtdbRow)sender).Data;
            base.OnChanged(sender);
        }
    }
}
