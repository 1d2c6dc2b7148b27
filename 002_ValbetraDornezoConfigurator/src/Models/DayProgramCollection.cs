/*
 * A week program maps each day to its own DayProgram. Clone copies the week deeply by cloning
 * every day. The factories build all seven days from the matching DayProgram factory, so each day
 * is a separate instance. An edit to one day's hours never shows up on another day or on the
 * source of a clone.
 */
using System;
using System.Collections.Generic;

namespace Valbetra.Dornezo.Configurator.Models
{
    public sealed class DayProgramCollection
        : Dictionary<DayOfWeek, DayProgram>, ICloneable
    {
        /// <summary>
        /// Clones each DayProgram instead of reusing it, so the copy's hour states can be edited
        /// without touching this collection.
        /// </summary>
        public object Clone()
        {
            DayProgramCollection res = new DayProgramCollection();
            foreach (var dayProgram in this)
            {
                res.Add(dayProgram.Key, (DayProgram)dayProgram.Value.Clone());
            }
            return res;
        }

        /// <summary>
        /// Calls CreateEmpty once per day, so the seven days never share a dictionary.
        /// </summary>
        public static DayProgramCollection CreateEmpty()
        {
            return new DayProgramCollection
            {
                { DayOfWeek.Monday, DayProgram.CreateEmpty() },
                { DayOfWeek.Tuesday, DayProgram.CreateEmpty() },
                { DayOfWeek.Wednesday, DayProgram.CreateEmpty() },
                { DayOfWeek.Thursday, DayProgram.CreateEmpty() },
                { DayOfWeek.Friday, DayProgram.CreateEmpty() },
                { DayOfWeek.Saturday, DayProgram.CreateEmpty() },
                { DayOfWeek.Sunday, DayProgram.CreateEmpty() }
            };
        }

        /// <summary>
        /// Like CreateEmpty, but each day starts from the demo program.
        /// </summary>
        public static DayProgramCollection CreateDemo()
        {
            return new DayProgramCollection
            {
                { DayOfWeek.Monday, DayProgram.CreateDemo() },
                { DayOfWeek.Tuesday, DayProgram.CreateDemo() },
                { DayOfWeek.Wednesday, DayProgram.CreateDemo() },
                { DayOfWeek.Thursday, DayProgram.CreateDemo() },
                { DayOfWeek.Friday, DayProgram.CreateDemo() },
                { DayOfWeek.Saturday, DayProgram.CreateDemo() },
                { DayOfWeek.Sunday, DayProgram.CreateDemo() }
            };
        }
    }
}
