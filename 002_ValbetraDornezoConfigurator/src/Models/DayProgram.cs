/*
 * A day program maps each Hours value to a WeekProgramHourState. Clone copies the pairs into a new
 * instance, and the factories fill every hour with one state. CreateEmpty sets every hour to Off;
 * CreateDemo sets every hour to Comfort.
 */
using System;
using System.Collections.Generic;

namespace Valbetra.Dornezo.Configurator.Models
{
    public class DayProgram
        : Dictionary<Hours, WeekProgramHourState>, ICloneable
    {
        /// <summary>
        /// Copies each pair into a new dictionary, so adding, removing or reassigning hours on the
        /// copy leaves this one unchanged.
        /// </summary>
        public object Clone()
        {
            DayProgram res = new DayProgram();
            foreach (var weekProgramHour in this)
            {
                res.Add(weekProgramHour.Key, weekProgramHour.Value);
            }
            return res;
        }


        public static DayProgram CreateEmpty()
        {
            DayProgram res = new DayProgram();
            // Enum.GetValues gives one entry per Hours member, so the result has a key for every
            // hour.
            foreach (Hours hours in Enum.GetValues(typeof(Hours)))
            {
                res.Add(hours, WeekProgramHourState.Off);
            }
            return res;
        }

        // Comfort ALL week mode
        public static DayProgram CreateDemo()
        {
            DayProgram res = new DayProgram();
            foreach (Hours hours in Enum.GetValues(typeof(Hours)))
            {
                res.Add(hours, WeekProgramHourState.Comfort);
            }
            return res;
        }
    }
}
