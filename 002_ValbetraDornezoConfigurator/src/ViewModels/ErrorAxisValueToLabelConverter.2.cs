/*
 * Supplies AxisDefine.ErrorAxis as the label set for the inherited value-to-label conversion.
 */
namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public class ErrorAxisValueToLabelConverter : AxisValueToLabelConverter
    {
        protected override AxisLabels[] GetLabels()
        {
            return AxisDefine.ErrorAxis;
        }
    }
}
