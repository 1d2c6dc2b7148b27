/*
 * Base WPF value converter that turns a plotted axis value into label text from the table a
 * subclass supplies. Conversion back is not supported.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
   public abstract class AxisValueToLabelConverter : IValueConverter
   {
      protected abstract AxisLabels[] GetLabels();

      [Localizable(false)]
      public Object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
      {
         if (value == null)
            return "null value";

         Double val = (Double)value;
         // Matches within 0.1, so 2.95 finds position 3. The first matching entry wins, and a miss
         // returns the fixed text.
         AxisLabels result = GetLabels().FirstOrDefault(a => Math.Abs(a.Second - val) < 0.1);

         if (result != null)
            return result.First;

         return "not found";
      }

      public Object ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture)
      {
         throw new NotSupportedException();
      }
   }
}
