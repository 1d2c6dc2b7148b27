/*
 * A one-way WPF value converter for hour states: Convert returns null for every input and
 * ConvertBack throws NotSupportedException.
 */
namespace Valbetra.Dornezo.Configurator.Utils
{
	using System;
    using System.Windows.Data;

	using Valbetra.Dornezo.Configurator.Models;

	//-------------------------------------------------------------------
	public sealed class WeepProgramHourStateConverter : IValueConverter
	{
		//---------------------------------------------------------------
		public Object Convert(
			Object value,
			Type targetType,
			Object parameter,
			System.Globalization.CultureInfo culture)
		{
			// The value, target type, parameter and culture are all ignored.
			return null;
		}
		//---------------------------------------------------------------
		public Object ConvertBack(
			Object value, 
			Type targetType, 
			Object parameter, 
			System.Globalization.CultureInfo culture)
		{
			// Any binding that writes back through this converter fails here.
			throw new NotSupportedException();
		}
		//---------------------------------------------------------------
	}
	//-------------------------------------------------------------------
}
