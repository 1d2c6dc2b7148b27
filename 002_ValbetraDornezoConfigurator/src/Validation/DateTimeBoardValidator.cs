/*
 * Checks a bound DateTime against the PC's local clock and rejects it when the two differ by more
 * than five minutes in either direction.
 */
using System;
using System.Globalization;
using System.Windows.Controls;

namespace Valbetra.Dornezo.Configurator.Validation
{
    public class DateTimeBoardValidator : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            // Null and non-DateTime values both fail with the same generic message.
            if (value == null)
            {
                return new ValidationResult(false, "App error");
            }
            if (!(value is DateTime))
            {
                return new ValidationResult(false, "App error");
            }

            var dtVal = (DateTime)value;

            var calc = DateTime.Now - dtVal;
            var sec = calc.TotalSeconds;
            // Example: now 10:04:00 and value 10:00:00 gives 240 s and passes, while value
            // 10:06:00 gives -120 s and passes too; exactly ±300 s still passes.
            if (sec > 300 || sec < -300)
            {
                return new ValidationResult(false, "Time of the device is different by more than 5 minutes");
            }

            return new ValidationResult(true, null);
        }
    }
}
