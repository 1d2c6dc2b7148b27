namespace Valbetra.Dornezo.Configurator.Models
{
    #region Uses directives.

    using System.Collections.Generic;
    using Valbetra.Dornezo.Rtdb.Models;
    #endregion

    /// <summary>
    /// Наследники интерфейса сохражняют строчки таблиц
    /// как конфигурационные неизменные переменные, изменение
    /// которых надо отправить на устройство в энергонезависимую
    /// память.
    /// </summary>
    public interface IRtdbUpdates
    {
        /// <summary>
        /// Yields the stored rows as raw parameter data, to be sent to the device.
        /// </summary>
        IEnumerable<ParameterRawData> GetRtdbData();
    }
}
