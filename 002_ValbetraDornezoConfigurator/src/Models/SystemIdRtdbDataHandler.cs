/*
 * Extends SystemComponentsRtdbDataHandler by storing the top byte of the row's data as
 * BoardSystems before the base handler runs.
 */
using Valbetra.Dornezo.Rtdb;

namespace Valbetra.Dornezo.Configurator.Models
{
    public class SystemIdRtdbDataHandler : SystemComponentsRtdbDataHandler
    {
        public int BoardSystems { get; private set; }

        public SystemIdRtdbDataHandler(UIntRtdbRow row)
            : base(row)
        { }

        protected override void OnChanged(IRtdbRow sender)
        {
            // For example, data 0x03AABBCC gives 3.
            var systemId = (byte)(((UIntRtdbRow) sender).Data >> 24);
            BoardSystems = systemId;
            base.OnChanged(sender);
        }
    }
}
