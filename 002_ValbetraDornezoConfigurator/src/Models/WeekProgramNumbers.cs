/*
 * Eleven week program identifiers, P1 to P11, with values starting at 0.
 */
namespace Valbetra.Dornezo.Configurator.Models
{
    public enum WeekProgramNumbers
    {
        P1,

        P2,

        P3,

        P4,

        P5,

        P6,

        P7,

        P8,

        P9,

        P10,

        P11
    }
}
