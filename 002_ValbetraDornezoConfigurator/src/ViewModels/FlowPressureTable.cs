/*
 * Stores one fan's flow-pressure curve projected from table rows, plus the points with the lowest
 * and highest flow, which the converter uses for clamping.
 */
namespace Valbetra.Dornezo.Configurator.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Core;

    public class FlowPressureTable
    {
        private readonly FlowPressurePair[] _table;

        /// <summary>
        ///     Initializes a new instance of the <see cref="FlowPressureTable" /> class.
        /// </summary>
        /// <param name="data">
        ///     The data.
        /// </param>
        /// <param name="selector">
        ///     The selector.
        /// </param>
        public FlowPressureTable([NotNull] IEnumerable<FlowPresDropTableRow> data, Func<FlowPresDropTableRow, FlowPressurePair> selector)
        {
            // The selector chooses the fan column, for example row => row.Fan1. Min and Max are
            // found by flow, and strict comparisons keep the earliest of tied points. NaN flows
            // never compare, so NaN-only data falls back to the first and last points, and empty
            // data makes First throw.
            _table = data.Select(selector).ToArray();
            double tmin = int.MaxValue;
            double tmax = int.MinValue;
          
            foreach (FlowPressurePair r in _table)
            {
                if (tmin > r.Flow)
                {
                    tmin = r.Flow;
                    Min = r;
                }

                if (tmax < r.Flow)
                {
                    tmax = r.Flow;
                    Max = r;
                }
            }

            if (Math.Abs(tmin - int.MaxValue) < 0.0001)
            {
                Min = _table.First();
            }

            if (Math.Abs(tmax - int.MinValue) < 0.0001)
            {
                Max = _table.Last();
            }
        }

        /// <summary>
        /// Holds a single point (0, 0), so Min and Max are the same point and any finite input
        /// converts to zero.
        /// </summary>
        public static readonly FlowPressureTable Default = new FlowPressureTable(
            new[] { new FlowPresDropTableRow(0, 0, 0) },
            row => row.Fan1);

        public FlowPressurePair this[int index] => _table[index];

        public FlowPressurePair Max { get; }

        public FlowPressurePair Min { get; }

        public int Count => _table.Length;
    }
}
