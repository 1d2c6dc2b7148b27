namespace Valbetra.Dornezo.Configurator.Models
{
    using System;
    /// <summary>
    /// задают параметры записи в устройство
    /// </summary>
    [Flags]
    public enum StoreConfigurations
    {
        /// <summary>
        /// записать в перманентную память но не перезавантажать
        /// </summary>
        SetAsDefault = 0x01,

        /// <summary>
        /// Flags combine, so SetAsDefault with BoarReset gives 0x11. Restore has its own bit, 0x02.
        /// </summary>
        Restore = 0x02,

        /// <summary>
        /// удалить данные в еепром в памяти
        /// </summary>
        EraseCalibrLogs = 0x04,

        /// <summary>
        /// удалить данные в еепром в памяти
        /// </summary>
        EraseAlarmrLogs = 0x08,

        /// <summary>
        /// перезагрузить устройство
        /// </summary>
        BoarReset = 0x10
    }
}
