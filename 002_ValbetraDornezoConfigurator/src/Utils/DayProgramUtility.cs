/*
 * Packs and unpacks one day's hourly program as three 32-bit RTDB parameters, each holding eight
 * 4-bit hour states with the earliest hour in the highest nibble. The unpacking Convert calls Fill
 * once per parameter, with TetraOfData choosing the block of eight hours. The packing Convert
 * joins nibble pairs into bytes and bytes into words, then labels the three words with the
 * weekday's names from PrmMap. Both directions use the same bit order, but only the low four bits
 * of each state survive packing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Valbetra.Dornezo.Configurator.Models;
using Valbetra.Dornezo.Rtdb.Models;
using Valbetra.Dornezo.Rtdb;

namespace Valbetra.Dornezo.Configurator.Utils
{
    static class DayProgramUtility
    {
        /// <summary>
        /// Every DayOfWeek value has an entry, holding that day's three parameter names in hour
        /// order.
        /// </summary>
        static readonly Dictionary<DayOfWeek, PrmNames> PrmMap = new Dictionary<DayOfWeek, PrmNames>()
        { { DayOfWeek.Monday, new PrmNames(ParameterNames.PRG_MON_HOUR_H, ParameterNames.PRG_MON_HOUR_L, ParameterNames.PRG_MON_MIN) }, 
          { DayOfWeek.Tuesday, new PrmNames(ParameterNames.PRG_TUES_HOUR_H, ParameterNames.PRG_TUES_HOUR_L, ParameterNames.PRG_TUES_MIN) }, 
          { DayOfWeek.Wednesday, new PrmNames(ParameterNames.PRG_WED_HOUR_H, ParameterNames.PRG_WED_HOUR_L, ParameterNames.PRG_WED_MIN) }, 
          { DayOfWeek.Thursday, new PrmNames(ParameterNames.PRG_THURS_HOUR_H, ParameterNames.PRG_THURS_HOUR_L, ParameterNames.PRG_THURS_MIN) }, 
          { DayOfWeek.Friday, new PrmNames(ParameterNames.PRG_FRID_HOUR_H, ParameterNames.PRG_FRID_HOUR_L, ParameterNames.PRG_FRID_MIN) },
          { DayOfWeek.Saturday, new PrmNames(ParameterNames.PRG_SAT_HOUR_H, ParameterNames.PRG_SAT_HOUR_L, ParameterNames.PRG_SAT_MIN) }, 
          { DayOfWeek.Sunday, new PrmNames(ParameterNames.PRG_SUN_HOUR_H, ParameterNames.PRG_SUN_HOUR_L, ParameterNames.PRG_SUN_MIN) } };

        struct PrmNames
        {
            public readonly ParameterNames First;
            public readonly ParameterNames Second;
            public readonly ParameterNames Third;
            public PrmNames(ParameterNames f, ParameterNames s, ParameterNames t)
            {
                First = f;
                Second = s;
                Third = t;
            }
        }

        /// <summary>
        /// Fill multiplies this value by 8 to get the block's first hour, so Second covers hours 8
        /// to 15.
        /// </summary>
        enum TetraOfData
        {
            First = 0,
            Second = 1,
            Third = 2
        }

        /// <summary>
        /// In Rtdb exist 3 parameters for 1 day and each params consists by 4 bytes
        /// 8 hours with 4 bit values
        /// </summary>
        public static DayProgram Convert(ParameterRawData first, ParameterRawData second, ParameterRawData third)
        {
            DayProgram dp = new DayProgram();
            Fill(dp, first.Data.RawValue, TetraOfData.First);
            Fill(dp, second.Data.RawValue, TetraOfData.Second);
            Fill(dp, third.Data.RawValue, TetraOfData.Third);
            return dp;
        }

        public static IEnumerable<ParameterRawData> Convert(DayProgram dp, DayOfWeek dow)
        {
            // first convert each hour state to one byte
            byte[] wss = dp.Select(h => (byte)h.Value).ToArray();
            // combine each 2 hours in byte to one byte
            List<int> hour = new List<int>();
            // combine each 4 byte in int
            List<int> quarters = new List<int>();
            // Joins adjacent hours into one byte with the earlier hour high: states 1 and 2 give
            // 0x12.
            for (int i = 0; i < wss.Length; i += 2)
            {
                int left = (wss[i] & 0xf) << 4;
                int right = (wss[i + 1] & 0xf);
                hour.Add(left | right);
            }
            // Joins four bytes into one int with the first byte highest: 0x12, 0x34, 0x56, 0x78
            // give 0x12345678. This loop and the quarters indexing below need a state count that
            // is a multiple of 8 and at least 24.
            for (int i = 0; i < hour.Count; i += 4)
            {
                int hin = hour[i] << 24;
                int hi = hour[i + 1] << 16;
                int hhi = hour[i + 2] << 8;
                int hlo = hour[i + 3];
                quarters.Add(hin | hi | hhi | hlo);
            }
            PrmNames pn = PrmMap[dow];
            return new ParameterRawData[] { 
                new ParameterRawData(pn.First, RtdbDataConverter.ToRaw(quarters[0])), 
                new ParameterRawData(pn.Second, RtdbDataConverter.ToRaw(quarters[1])), 
                new ParameterRawData(pn.Third, RtdbDataConverter.ToRaw(quarters[2]))
            };
        }

        private static void Fill(DayProgram hs, uint data, TetraOfData position)
        {
            int i = (int)position * 8;
            for (int j = 0; j < 8; j++)
            {
                // The shift runs from 28 for j = 0 down to 0 for j = 7: with 0x12345678 at
                // position First, hour 0 gets state 1 and hour 7 gets state 8.
                hs[(Hours)(j + i)] = (WeekProgramHourState)((data >> (28 - j * 4)) & 0xf);
            }
        }
    }
}
