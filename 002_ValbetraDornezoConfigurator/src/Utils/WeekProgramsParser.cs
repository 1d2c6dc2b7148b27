/*
 * Builds week-program view models from XML. Each program element gives comma-separated hour-state
 * names for workdays and for days off, which Convert places into DayProgram objects by position
 * before they are handed to the view model's Update.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Valbetra.Dornezo.Configurator.Models;
using Valbetra.Dornezo.Configurator.ViewModels;
using Valbetra.Dornezo.Configurator.Properties;
using System.Xml.Linq;

namespace Valbetra.Dornezo.Configurator.Utils
{
    static class WeekProgramsParser
    {
        public static BaseWeekProgramViewModel[] Parse(XDocument xdoc)
        {
            List<BaseWeekProgramViewModel> wpmm = new List<BaseWeekProgramViewModel>();
            foreach (XElement program in xdoc.Root.Elements("program"))
            {
                string workdays = program.Element("workday").Value;
                string dayOff = program.Element("dayoff").Value;
                string[] workdaysStates = workdays.Split(',');
                string[] dayOffStates = dayOff.Split(',');
                // Enum.Parse throws on a name that is not a WeekProgramHourState member, so one
                // bad entry stops the whole parse.
                WeekProgramHourState[] wdwss = workdaysStates.Select(wf => (WeekProgramHourState)Enum.Parse(typeof(WeekProgramHourState), wf)).ToArray();
                WeekProgramHourState[] downwss = dayOffStates.Select(df => (WeekProgramHourState)Enum.Parse(typeof(WeekProgramHourState), df)).ToArray();
                string id = program.Attributes("id").First().Value;
                // The XML id is one-based and the enum zero-based: id 1 becomes WeekProgramNumbers
                // 0, captioned with the resource text followed by 1.
                WeekProgramViewModel wp = new WeekProgramViewModel((WeekProgramNumbers)(int.Parse(id) - 1), 
                    Properties.Resources.WeekPrograms_ProgramCaption + id);
                wp.Update(Convert(wdwss), Convert(downwss));
                wpmm.Add(wp);
            }
            return wpmm.ToArray();
        }

        /// <summary>
        /// Converts weeek program types
        /// </summary>
        static DayProgram Convert(WeekProgramHourState[] wss)
        {
            DayProgram dp = new DayProgram();
            for (int i = 0; i < wss.Length; i++)
            {
                // The i-th state goes to hour i, so list order is hour order and only as many
                // hours are added as the list has entries.
                dp.Add((Hours)i, wss[i]);
            }
            return dp;
        }
    }

}
