/*
 * Flag set of control unit modes. Installer is bit 0, and each later member takes the next bit, up
 * to bit 9 for Hac1FireThermostat.
 */
namespace Valbetra.Dornezo.Configurator.Models
{
    using System;
    /// <summary>
    /// Представляет режимы блока управления
    /// </summary>
    [Flags]
    public enum UnitModes
    {
        Installer = 0x01,

        Auto = 1 << 1,

        Manual = 1 << 2,

        WeekProgram = 1 << 3,

        Away = 1 << 4,

        Night = 1 << 5,

        Fireplace = 1 << 6,

        BypassManua = 1 << 7,

        Hac1Standby = 1 << 8,

        Hac1FireThermostat = 1 << 9
    }
}
