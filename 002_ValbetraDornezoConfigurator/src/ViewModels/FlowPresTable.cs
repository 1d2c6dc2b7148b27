/*
 * Turns rows of one flow with two fan pressures into flow–pressure tables and converts between
 * flow and pressure by linear interpolation between neighbouring points, clamping to the end
 * points outside the table's flow range. A FlowPressureTable is built by projecting each
 * FlowPresDropTableRow through a selector such as row => row.Fan1, and FlowPressureConverter then
 * finds the enclosing pair of points and interpolates between them.
 */
namespace Valbetra.Dornezo.Configurator.ViewModels
{
    using System;
    using System.Collections.Generic;
    using Valbetra.Dornezo.Core.Containers;

    /// <summary>
    /// One measured flow with the pressure of each of two fans, each exposed as its own
    /// flow–pressure point.
    /// </summary>
    public class FlowPresDropTableRow
    {
        private readonly FlowPressurePair sup;
        private readonly FlowPressurePair exh;
        private readonly int flow;

        public FlowPresDropTableRow(int flow, double fan1, double fan2)
        {
            this.flow = flow;
            this.sup = new FlowPressurePair(flow, fan1);
            this.exh = new FlowPressurePair(flow, fan2);
        }

        public int Flow => this.flow;

        public FlowPressurePair Fan1 => this.sup;

        public FlowPressurePair Fan2 => this.exh;
    }
    public class FlowPressureConverter
    {
        /// <summary>
        /// Linear interpolation, e.g. points (100, 20) and (200, 60) with flow 150 give 20 + 40 *
        /// 50 / 100 = 40; when clamped both ends are the same point, dx is 0 and that point's
        /// pressure is returned.
        /// </summary>
        public double ConvertToPressure(FlowPressureTable table, double flow)
        {
            Pair<FlowPressurePair, FlowPressurePair> range = FindRangeByFlow(table, flow);

            double dx = range.Second.Flow - range.First.Flow;
            double dy = range.Second.Pressure - range.First.Pressure;

            double partAmount = dx != 0 ? dy * (flow - range.First.Flow) / dx : 0;

            return partAmount + range.First.Pressure;
        }

        /// <summary>
        /// Inverse of ConvertToPressure; a flat segment with dy 0 returns its first flow.
        /// </summary>
        public double ConvertToFlow(FlowPressureTable table, double pressure)
        {
            Pair<FlowPressurePair, FlowPressurePair> range = FindRangeByPressure(table, pressure);

            double dx = range.Second.Flow - range.First.Flow;
            double dy = range.Second.Pressure - range.First.Pressure;

            double partAmount = dy != 0 ? dx * (pressure - range.First.Pressure) / dy : 0;

            return partAmount + range.First.Flow;
        }

        public Pair<FlowPressurePair, FlowPressurePair> FindRangeByFlow(FlowPressureTable table, double flow)
        {
            // The flow is rounded only for the clamp test, e.g. 99.6 against a minimum flow of 100
            // clamps to Min.
            if (Math.Round(flow) <= table.Min.Flow)
            {
                return new Pair<FlowPressurePair, FlowPressurePair>{First = table.Min, Second = table.Min};
            }
            if (Math.Round(flow) >= table.Max.Flow)
            {
                return new Pair<FlowPressurePair, FlowPressurePair> { First = table.Max, Second = table.Max };
            }

            // Assumes points ordered by rising flow; the first segment containing the value wins,
            // and a value found in no segment reaches the exception.
            for (int i = 0; i < table.Count - 1; i++)
            {
                FlowPressurePair point1 = table[i];
                FlowPressurePair point2 = table[i + 1];
                if (point1.Flow <= flow && point2.Flow >= flow)
                {
                    return new Pair<FlowPressurePair, FlowPressurePair>{First = point1, Second = point2};
                }
            }

            throw new ArgumentOutOfRangeException("flow");
        }

        public Pair<FlowPressurePair, FlowPressurePair> FindRangeByPressure(FlowPressureTable table, double pressure)
        {
            // Min and Max are the points with the lowest and highest flow, not pressure, so this
            // clamp and search need pressure to rise with flow across the table.
            if (Math.Round(pressure) <= table.Min.Pressure)
            {
                return new Pair<FlowPressurePair, FlowPressurePair> { First = table.Min, Second = table.Min };
            }
            if (Math.Round(pressure) >= table.Max.Pressure)
            {
                return new Pair<FlowPressurePair, FlowPressurePair> { First = table.Max, Second = table.Max };
            }

            for (int i = 0; i < table.Count - 1; i++)
            {
                FlowPressurePair point1 = table[i];
                FlowPressurePair point2 = table[i + 1];
                if (point1.Pressure <= pressure && point2.Pressure >= pressure)
                {
                    return new Pair<FlowPressurePair, FlowPressurePair> { First = point1, Second = point2 };
                }
            }

            throw new ArgumentOutOfRangeException("pressure");
        }
    }

    public struct FlowPressurePair
    {
        private readonly double flow;
        private readonly double pressure;

        public FlowPressurePair(double flow, double pressure)
        {
            this.flow = flow;
            this.pressure = pressure;
        }

        public double Flow => this.flow;

        public double Pressure => this.pressure;
    }

    public class FlowPressureTable
    {
        public static readonly FlowPressureTable Default = new FlowPressureTable(
            new[] { new FlowPresDropTableRow(0, 0, 0) }, 
            (row) => row.Fan1);

        private readonly FlowPressurePair max;
        private readonly FlowPressurePair min;
        private readonly FlowPressurePair[] table;

        public FlowPressureTable(IEnumerable<FlowPresDropTableRow> data, Func<FlowPresDropTableRow, FlowPressurePair> selector)
        {
            // The selector decides which fan's points make up this table.
            this.table = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(data, selector));
            double minFlow = 0x7fffffff;
            double maxFlow = -2147483648;
            // Strict comparisons keep the earliest point when several share the lowest or highest
            // flow.
            foreach (FlowPressurePair row in this.table)
            {
                if (minFlow > row.Flow)
                {
                    minFlow = row.Flow;
                    this.min = row;
                }
                if (maxFlow < row.Flow)
                {
                    maxFlow = row.Flow;
                    this.max = row;
                }
            }
            // If no point moved a sentinel, the first or last point is used instead; with no rows
            // at all, First throws InvalidOperationException.
            if (Math.Abs((double)(minFlow - 2147483647)) < 0.0001)
            {
                this.min = System.Linq.Enumerable.First(this.table);
            }
            if (Math.Abs((double)(maxFlow - -2147483648)) < 0.0001)
            {
                this.max = System.Linq.Enumerable.Last(this.table);
            }
        }

        public FlowPressurePair Min => this.min;

        public FlowPressurePair Max => this.max;

        public int Count => this.table.Length;

        public FlowPressurePair this[int index] => this.table[index];
    }
}
