/*
 * Maps each hour state to the text shown in the user interface and back again. GetGuiName is an
 * extension method on WeekProgramHourState and ConvertToValue is its inverse. Since the eleven
 * names are distinct, a state named by GetGuiName converts back to itself.
 */
namespace Valbetra.Dornezo.Configurator.Utils
{
	using System;
	using System.Windows;

	using Valbetra.Dornezo.Configurator.Models;

	public static class WeepProgramHourStateUtility
	{
		//---------------------------------------------------------------
		private const String NoneName = "Speed 0";
		private const String Fs1Name = "Speed 1";
		private const String Fs2Name = "Speed 2";
		private const String Fs3Name = "Speed 3";
		private const String Fs4Name = "Speed 4";
		/// <summary>
		/// Demand1 is shown as Auto rather than in the D pattern, and ConvertToValue maps Auto back
		/// to Demand1.
		/// </summary>
		private const String D1Name = "Auto";
		private const String D2Name = "D 2";
		private const String D3Name = "D 3";
		private const String D4Name = "D 4";
		private const String D5Name = "D 5";
		/// <summary>
		/// Shown for Incorrect and for any value outside the listed states, so such values come
		/// back from ConvertToValue as Incorrect.
		/// </summary>
		private const String IncorrectName = "BUG";
		//---------------------------------------------------------------
		public static string GetGuiName(this WeekProgramHourState wphs)
		{
			//-----------------------------------------------------------
			switch (wphs)
			{
				case WeekProgramHourState.None:
					return NoneName;
				case WeekProgramHourState.FanStep1:
					return Fs1Name;
				case WeekProgramHourState.FanStep2:
					return Fs2Name;
				case WeekProgramHourState.FanStep3:
					return Fs3Name;
				case WeekProgramHourState.FanStep4:
					return Fs4Name;
				case WeekProgramHourState.Demand1:
					return D1Name;
				case WeekProgramHourState.Demand2:
					return D2Name;
				case WeekProgramHourState.Demand3:
					return D3Name;
				case WeekProgramHourState.Demand4:
					return D4Name;
				case WeekProgramHourState.Demand5:
					return D5Name;
				case WeekProgramHourState.Incorrect:
					return IncorrectName;
			}
			//-----------------------------------------------------------
			return IncorrectName;
		}
		//---------------------------------------------------------------
		public static WeekProgramHourState ConvertToValue(string guiName)
		{
			//-----------------------------------------------------------
			switch (guiName)
			{
				// Matching is exact and case-sensitive, so "speed 0" or " Speed 0" matches no
				// case. Unmatched text, including null, reaches the throw below, with the text
				// passed as the exception's parameter name.
				case NoneName:
					return WeekProgramHourState.None;
				case Fs1Name:
					return WeekProgramHourState.FanStep1;
				case Fs2Name:
					return WeekProgramHourState.FanStep2;
				case Fs3Name:
					return WeekProgramHourState.FanStep3;
				case Fs4Name:
					return WeekProgramHourState.FanStep4;
				case D1Name:
					return WeekProgramHourState.Demand1;
				case D2Name:
					return WeekProgramHourState.Demand2;
				case D3Name:
					return WeekProgramHourState.Demand3;
				case D4Name:
					return WeekProgramHourState.Demand4;
				case D5Name:
					return WeekProgramHourState.Demand5;
				case IncorrectName:
					return WeekProgramHourState.Incorrect;
			}
			//-----------------------------------------------------------
			throw new ArgumentOutOfRangeException(guiName);
		}
		//---------------------------------------------------------------
	}
}
