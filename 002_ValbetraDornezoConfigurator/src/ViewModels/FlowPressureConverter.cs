/*
 * Converts between pressure and flow by linear interpolation on a FlowPressureTable. Each
 * conversion first finds the adjacent pair of table points that brackets the input, then
 * interpolates along that segment. When the rounded input lies outside the table, it clamps to the
 * Min or Max point instead. The search assumes rows ordered by ascending flow and pressure, and it
 * throws ArgumentOutOfRangeException when no segment brackets the value.
 */
namespace Valbetra.Dornezo.Configurator.ViewModels
{
    using System;

    using Core.Containers;

    public class FlowPressureConverter
    {
        /// <summary>
        ///     Converts the specified presuure into flow by using table.
        /// </summary>
        /// <param name="table">
        ///     The table.
        /// </param>
        /// <param name="pressure">
        ///     The presuure.
        /// </param>
        /// <returns>
        ///     Flow value.
        /// </returns>
        public double ConvertToFlow(FlowPressureTable table, double pressure)
        {
            // For points (100, 20) and (200, 40), pressure 30 gives 100 × 10 ÷ 20 = 50 above 100,
            // so the result is 150. When both bounds are the same clamped point, the difference is
            // zero and that point's flow is returned.
            Pair<FlowPressurePair, FlowPressurePair> range = FindRangeByPressure(table, pressure);
            double dflow = range.Second.Flow - range.First.Flow;
            double dpreuure = range.Second.Pressure - range.First.Pressure;
            double q = 0;

            if (dpreuure != 0)
            {
                q = dflow * (pressure - range.First.Pressure) / dpreuure;
            }

            return q + range.First.Flow;
        }

        /// <summary>
        ///     Converts the flow to pressure.
        /// </summary>
        /// <param name="table">
        ///     The table.
        /// </param>
        /// <param name="flow">
        ///     The flow.
        /// </param>
        /// <returns>
        ///     Pressure value.
        /// </returns>
        public double ConvertToPressure(FlowPressureTable table, double flow)
        {
            // Mirror of ConvertToFlow; a clamped input returns the pressure of the Min or Max
            // point.
            Pair<FlowPressurePair, FlowPressurePair> range = FindRangeByFlow(table, flow);
            double dflow = range.Second.Flow - range.First.Flow;
            double dpreuure = range.Second.Pressure - range.First.Pressure;
            double p = 0;
            if (dflow != 0)
            {
                p = dpreuure * (flow - range.First.Flow) / dflow;
            }

            return p + range.First.Pressure;
        }

        public Pair<FlowPressurePair, FlowPressurePair> FindRangeByFlow(FlowPressureTable table, double flow)
        {
            // Only the clamp uses the rounded value: 49.6 rounds to 50, so with a Min flow of 50
            // it returns the Min point. Inside the range, the exact value is compared.
            if (Math.Round(flow) <= table.Min.Flow)
            {
                return new Pair<FlowPressurePair, FlowPressurePair> { First = table.Min, Second = table.Min };
            }

            if (Math.Round(flow) >= table.Max.Flow)
            {
                return new Pair<FlowPressurePair, FlowPressurePair> { First = table.Max, Second = table.Max };
            }

            for (int i = 0; i < table.Count - 1; ++i)
            {
                FlowPressurePair p1 = table[i];
                FlowPressurePair p2 = table[i + 1];
                if (p1.Flow <= flow && p2.Flow >= flow)
                {
                    return new Pair<FlowPressurePair, FlowPressurePair> { First = p1, Second = p2 };
                }
            }

            throw new ArgumentOutOfRangeException("flow");
        }

        public Pair<FlowPressurePair, FlowPressurePair> FindRangeByPressure(FlowPressureTable table, double pressure)
        {
            // Min and Max are the lowest and highest flow points, so pressure clamps compare
            // against those points' pressures.
            if (Math.Round(pressure) <= table.Min.Pressure)
            {
                return new Pair<FlowPressurePair, FlowPressurePair> { First = table.Min, Second = table.Min };
            }

            if (Math.Round(pressure) >= table.Max.Pressure)
            {
                return new Pair<FlowPressurePair, FlowPressurePair> { First = table.Max, Second = table.Max };
            }

            // The first adjacent pair whose pressures enclose the value is used, so a
            // non-monotonic column can match an earlier segment.
            for (int i = 0; i < table.Count - 1; ++i)
            {
                FlowPressurePair p1 = table[i];
                FlowPressurePair p2 = table[i + 1];
                if (p1.Pressure <= pressure && p2.Pressure >= pressure)
                {
                    return new Pair<FlowPressurePair, FlowPressurePair> { First = p1, Second = p2 };
                }
            }

            throw new ArgumentOutOfRangeException("pressure");
        }
    }
}
