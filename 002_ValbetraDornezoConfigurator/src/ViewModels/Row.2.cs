/*
 * Holds an integer minimum, maximum and value, used as a unit's flow limits and default; the
 * constructor stores them without checking their order.
 */
namespace Valbetra.Dornezo.Configurator.ViewModels
{
    using Valbetra.Dornezo.Configurator.Properties;
    using Valbetra.Dornezo.Configurator.ViewModels;
    using Valbetra.Dornezo.Core;
    using Valbetra.Dornezo.Core.Containers;


    public struct Row
    {
        private readonly int max;
        private readonly int min;
        private readonly int val;
        
        public Row(int min, int max, int val) : this()
        {
            this.min = min;
            this.max = max;
            this.val = val;
        }

        public int Min => this.min;

        public int Max => this.max;

        public int Val => this.val;
    }
    
}
