/*
 * Packs and unpacks a day's hourly program states to and from three 32-bit parameter words. Each
 * word holds eight hours as 4-bit nibbles, with the earliest hour in the top nibble. Reading calls
 * Fill once per word to place its nibbles at that word's hour offset. Writing packs states two per
 * byte and four bytes per word, then pairs the words with the weekday's names from PrmMap.
 */
namespace Valbetra.Dornezo.Configurator.Utils
{
	using System;
	using System.Collections.Generic;
	using System.Linq;

	using Valbetra.Dornezo.Configurator.Models;

	using Rtdb;
	using Rtdb.Models;

	internal static class DayProgramUtility
	{
		/// <summary>
		/// The word's value times 8 gives the first hour it covers: 0, 8 or 16.
		/// </summary>
		private enum TetraOfData
		{
			First = 0,

			Second,

			Third
		}

		/// <summary>
		/// Names of the three words for each weekday, in word order; all seven days are present, so
		/// every DayOfWeek value finds an entry.
		/// </summary>
		private static readonly Dictionary<DayOfWeek, PrmNames> PrmMap = new Dictionary<DayOfWeek, PrmNames>
		{
			{ DayOfWeek.Monday, new PrmNames(ParameterNames.Program1Monday1StTetrad, ParameterNames.Program1Monday2NdTetrad, ParameterNames.Program1Monday3RdTetrad) },
			{ DayOfWeek.Tuesday, new PrmNames(ParameterNames.Program1Tuesday1StTetrad, ParameterNames.Program1Tuesday2NdTetrad, ParameterNames.Program1Tuesday3RdTetrad) },
			{ DayOfWeek.Wednesday, new PrmNames(ParameterNames.Program1Wednesday1StTetrad, ParameterNames.Program1Wednesday2NdTetrad, ParameterNames.Program1Wednesday3RdTetrad) },
			{ DayOfWeek.Thursday, new PrmNames(ParameterNames.Program1Thursday1StTetrad, ParameterNames.Program1Thursday2NdTetrad, ParameterNames.Program1Thursday3RdTetrad) },
			{ DayOfWeek.Friday, new PrmNames(ParameterNames.Program1Friday1StTetrad, ParameterNames.Program1Friday2NdTetrad, ParameterNames.Program1Friday3RdTetrad) },
			{ DayOfWeek.Saturday, new PrmNames(ParameterNames.Program1Saturday1StTetrad, ParameterNames.Program1Saturday2NdTetrad, ParameterNames.Program1Saturday3RdTetrad) },
			{ DayOfWeek.Sunday, new PrmNames(ParameterNames.Program1Sunday1StTetrad, ParameterNames.Program1Sunday2NdTetrad, ParameterNames.Program1Sunday3RdTetrad) }
		};

		private struct PrmNames
		{
			//-----------------------------------------------------------
			public readonly ParameterNames First;
			public readonly ParameterNames Second;
			public readonly ParameterNames Third;
			//-----------------------------------------------------------
			public PrmNames(
				ParameterNames f,
				ParameterNames s,
				ParameterNames t)
			{
				First = f;
				Second = s;
				Third = t;
			}
			//-----------------------------------------------------------
		}

		//---------------------------------------------------------------
		public static DayProgram Convert(
			ParameterRawData first,
			ParameterRawData second,
			ParameterRawData third)
		{
			//-----------------------------------------------------------
			var res = new DayProgram();
			Fill(res, first.Data.RawValue, TetraOfData.First);
			Fill(res, second.Data.RawValue, TetraOfData.Second);
			Fill(res, third.Data.RawValue, TetraOfData.Third);
			//-----------------------------------------------------------
			return res;
		}

		private static void Fill(DayProgram hs, uint data, TetraOfData position)
		{
			var index = (int)position * 8;
			for (var i = 0; i < 8; ++i)
			{
				// Nibble i is read from bit 28 - 4i, so i = 0 takes the top nibble: data
				// 0x12000000 at Second sets hour 8 to state 1, hour 9 to state 2 and hours 10 to
				// 15 to 0.
				hs[(Hours)(byte)(i + index)] = (WeekProgramHourState)(byte)((data >> (28 - (i * 4))) & 0x0F);
			}
		}
		//---------------------------------------------------------------
		public static IEnumerable<ParameterRawData> Convert(DayProgram dp, DayOfWeek dow)
		{
			//-----------------------------------------------------------
			// преобразовать до DayProgram в массив байтов.
			var inrbf = dp.Select(h => ((byte)h.Value)).ToArray();
			//-----------------------------------------------------------
			var push = new List<int>();
			//-----------------------------------------------------------
			for (var i = 0; i < inrbf.Length; i += 2)
			{
				// Two consecutive states share a byte, the first in the high nibble: states 3 and
				// 5 give 0x35. The state count must be even, or inrbf[i + 1] runs past the end.
				var h = (inrbf[i] & 0x0F) << 4;
				var l = (inrbf[i + 1] & 0x0F);

				push.Add(h | l);
			}
			//-----------------------------------------------------------
			var rlst = new List<int>();
			//-----------------------------------------------------------
			for (var i = 0; i < push.Count; i += 4)
			{
				// Four bytes form one word big-endian, so 0x12, 0x34, 0x56, 0x78 give 0x12345678,
				// the nibble order Fill reads. Hours land in the order dp enumerates them, and the
				// byte count must be a multiple of four.
				var q1 = push[i] << 24;
				var q2 = push[i + 1] << 16;
				var q3 = push[i + 2] << 8;
				var q4 = push[i + 3];

				rlst.Add(q1 | q2 | q3 | q4);
			}
			//-----------------------------------------------------------
			var names = PrmMap[dow];

			// Only the first three words are used, so a day needs at least 24 states and any
			// further words are dropped.
			var res = new []
			{
			    new ParameterRawData(names.First, RtdbDataConverter.ToRaw(rlst[0])),
			    new ParameterRawData(names.Second, RtdbDataConverter.ToRaw(rlst[1])),
			    new ParameterRawData(names.Third, RtdbDataConverter.ToRaw(rlst[2]))
			};
			//-----------------------------------------------------------
			return res;
		}
		//---------------------------------------------------------------
	}
}
