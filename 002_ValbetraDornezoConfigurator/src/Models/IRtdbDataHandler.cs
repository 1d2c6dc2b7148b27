namespace Valbetra.Dornezo.Configurator.Models
{
    #region Using Directives.

    using System;
    #endregion

    /// <summary>
    /// Обработчик поля 
    /// </summary>
    public interface IRtdbDataHandler
    {
        /// <summary>
        /// данные для редактирования
        /// </summary>
        object Value { get; }

        /// <summary>
        /// Событие изменения данных
        /// </summary>
        event Action Changed;
    }
}
