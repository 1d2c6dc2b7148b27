/*
 * Immutable integer triple of minimum, maximum and current value; chaining to this() lets the
 * constructor assign the auto-properties.
 */
namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public struct Row
    {
        public Row(
            int min,
            int max,
            int val)
            : this()
        {
            this.Min = min;
            this.Max = max;
            this.Val = val;
        }

        public int Min { get; }

        public int Max { get; }

        public int Val { get; }
    }
}
