/*
 * Supplies the digital axis label set to the shared axis label converter.
 */
using Valbetra.Dornezo.Configurator.Policy;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public class DigitAxisValueToLabelConverter : AxisValueToLabelConverter
    {
        protected override AxisLabels[] GetLabels()
        {
            return AxisDefine.DigitalAxis;
        }
    }
}
