/*
 * Flag set of optional hardware components. Each member is its own bit from 0x01 to 0x100, so one
 * value can combine several.
 */
namespace Valbetra.Dornezo.Configurator.Models
{
    #region Uses directives.

    using System;
    #endregion

    /// <summary>
    /// Возможные компоненты, определяющие конфигурацию устройства
    /// </summary>
    [Flags]
    public enum Components
    {
        CO2Sensor = 0x01,

        Bypass = 0x02,

        PreHeater = 0x04,

        PreCooler= 0x08,

        AfterHeater = 0x10,

        AfterCooler = 0x20,

        Hygrostat = 0x40,

        ServoFan = 0x80,

        RHSensor = 0x100
    }
}
