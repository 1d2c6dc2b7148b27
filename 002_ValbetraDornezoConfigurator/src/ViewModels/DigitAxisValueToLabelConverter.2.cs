/*
 * Supplies AxisDefine.DigitalAxis as the label set for the inherited value-to-label conversion.
 */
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
