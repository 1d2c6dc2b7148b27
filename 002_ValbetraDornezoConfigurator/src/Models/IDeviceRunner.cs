namespace Valbetra.Dornezo.Configurator.Models
{
    #region Using directives.

    using System.Collections.Generic;
    #endregion

    /// <summary>
    /// Определяет поиск устройств
    /// </summary>
    public interface IDeviceRunner
    {
        /// <summary>
        /// Ищет устройства
        /// </summary>
        /// <returns>
        /// найденные устройства
        /// </returns>
        IList<DeviceDescriptor> FindDevice();
    }
}
