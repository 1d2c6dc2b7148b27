/*
 * Builds week program view models from an XML document whose root holds program elements, each
 * with an id attribute and workday and dayoff children listing comma-separated hour state names.
 * Each list is parsed into states, laid out by position as a DayProgram and passed to the new view
 * model's Update. An id of "1" gives WeekProgramNumbers value 0 and a caption ending in "1".
 * Programs come back in document order, and a root with no program elements gives an empty array.
 */
namespace Valbetra.Dornezo.Configurator.Utils
{
	using System.Linq;
	using System.Xml.Linq;

	using Valbetra.Dornezo.Configurator.Models;
	using Valbetra.Dornezo.Configurator.Properties;
	using Valbetra.Dornezo.Configurator.ViewModels;

	internal static class WeekProgramsParser
	{
		//---------------------------------------------------------------
		private const string XpProgram = "program";
		private const string XpWorkDay = "workday";
		private const string XpDayOff = "dayoff";
		//---------------------------------------------------------------
		public static BaseWeekProgramViewModel[] Parse(XDocument xdoc)
		{
			//-----------------------------------------------------------
			var res = new BaseWeekProgramViewModel[0];
			//-----------------------------------------------------------
			// Перебираем program*
			//
			foreach (var program in xdoc.Root.Elements(XpProgram))
			{
				//-------------------------------------------------------
				var workdayElem = program.Element(XpWorkDay).Value;
				// A program without a workday or dayoff child fails here with a
				// NullReferenceException, as Element returns null.
				var dayoffElem = program.Element(XpDayOff).Value;
				//-------------------------------------------------------
				var work = workdayElem.Split(',');
				var off = dayoffElem.Split(',');
				//-------------------------------------------------------
				var workday = work.Select(wf => (WeekProgramHourState)System.Enum.Parse(typeof(WeekProgramHourState), wf)).ToArray();
				var dayoff = off.Select(df => (WeekProgramHourState)System.Enum.Parse(typeof(WeekProgramHourState), df)).ToArray();
				//-------------------------------------------------------
				var id = program.Attributes("id").First().Value;
				//-------------------------------------------------------
				var wpvm = new WeekProgramViewModel((WeekProgramNumbers)(int.Parse(id) - 1), Resources.WeekPrograms_ProgramCaption + id);
				//-------------------------------------------------------
				wpvm.Update(Convert(workday), Convert(dayoff));
				//-------------------------------------------------------
				res = res.Concat(new[] { wpvm }).ToArray();
				//-------------------------------------------------------
			}
			//-----------------------------------------------------------
			return res;
			//-----------------------------------------------------------
		}
		//---------------------------------------------------------------
		private static DayProgram Convert(WeekProgramHourState[] wss)
		{
			//-----------------------------------------------------------
			var res = new DayProgram();
			//-----------------------------------------------------------
			for (int i = 0; i < wss.Length; ++i)
			{
				// Position i becomes Hours i, so a list of 24 names fills hours 0 to 23; the list
				// length is not checked, so a shorter list leaves later hours out.
				res.Add((Hours)(byte)i, wss[i]);
			}
			//-----------------------------------------------------------
			return res;
			//-----------------------------------------------------------
		}
		//---------------------------------------------------------------
	}
}
