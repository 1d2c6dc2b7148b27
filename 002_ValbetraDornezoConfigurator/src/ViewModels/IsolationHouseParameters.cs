/*
 * Holds three byte-sized settings, speed ratio, auto setback and duty cycle, stored per house kind
 * in customer settings.
 */
using GalaSoft.MvvmLight;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
	public class IsolationHouseParameters
	{
		public byte SpeedRatio
		{
			get;
			set;
		}

		public byte AutoSetback
		{
			get;
			set;
		}

		public byte DutyCycle
		{
			get;
			set;
		}



	}

}
