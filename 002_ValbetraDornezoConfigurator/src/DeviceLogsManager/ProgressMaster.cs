/*
 * Converts raw progress counts into whole percentages for ProgressChanged subscribers. SetMax
 * stores max / 100 as the divisor, so max 9999 and value 4992 give floor(49.92) = 49. A zero max,
 * or no SetMax call, leaves the divisor at 0.0001.
 */
namespace Valbetra.Dornezo.Configurator.DeviceLogsManager
{
    #region Using Directives.

    using System;
    #endregion
    internal sealed class ProgressMaster
    {
        #region Events
        public event Action<int> ProgressChanged;
        #endregion

        public void RaiseProgressChanged(int rawValue)
        {
            var retVal = (int)Math.Floor(rawValue / factor);
            ProgressChanged?.Invoke(retVal);
        }

        #region Factor
        private const double MinFactor = 0.0001;
        private double factor;

        public ProgressMaster()
        {
            factor = MinFactor;
        }

        public void SetMax(int rawMax)
        {
            factor = rawMax / 100d;
            if (Math.Abs(factor - 0) < MinFactor)
                factor = MinFactor;
        }
        #endregion
    }
}
