/*
 * Holds one row of a flow to pressure-drop table: one flow value and up to four fan readings. Each
 * reading is exposed as a FlowPressurePair that pairs the row flow with that fan's pressure.
 * FlowPressureTable picks one of these columns with a selector to build a per-fan curve.
 */
namespace Valbetra.Dornezo.Configurator.ViewModels
{
    /// <summary>
    ///     One row of flow-presuure-drop table.
    /// </summary>
    public class FlowPresDropTableRow
    {
        private readonly FlowPressurePair exh;
        private readonly int flow;
        private readonly FlowPressurePair sup;
        private readonly FlowPressurePair exh2;
        private readonly FlowPressurePair sup2;

        public FlowPresDropTableRow(
            int flow,
            double fan1,
            double fan2)
        {
            this.flow = flow;
            sup = new FlowPressurePair(flow, fan1);
            exh = new FlowPressurePair(flow, fan2);
            // The two-fan constructor fills Fan3 and Fan4 with NaN pairs; FlowPressureTable never
            // picks a NaN flow as Min or Max.
            this.sup2 = new FlowPressurePair(double.NaN, double.NaN);
            this.exh2 = new FlowPressurePair(double.NaN, double.NaN);
        }

        public FlowPresDropTableRow(
            int flow,
            double fan1,
            double fan2,
            double fan3,
            double fan4)
        {
            this.flow = flow;
            sup = new FlowPressurePair(flow, fan1);
            exh = new FlowPressurePair(flow, fan2);

            this.sup2 = new FlowPressurePair(flow, fan3);
            this.exh2 = new FlowPressurePair(flow, fan4);
        }

        public int Flow => flow;

        public FlowPressurePair Fan1 => sup;

        public FlowPressurePair Fan2 => exh;

        public FlowPressurePair Fan3 => sup2;

        public FlowPressurePair Fan4 => exh2;
    }
}
