/*
 * Value converter that shows bypass axis positions as bypass state labels.
 */
namespace Valbetra.Dornezo.Configurator.ViewModels
{
   internal class BypassAxisValueToLabelConverter : AxisValueToLabelConverter
   {
      protected override AxisLabels[] GetLabels()
      {
         return AxisDefine.BypassAxis;
      }
   }
}
