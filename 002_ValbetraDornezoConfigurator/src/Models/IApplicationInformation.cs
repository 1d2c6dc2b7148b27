namespace Valbetra.Dornezo.Configurator.Models
{
    #region Using Directives.

    using Valbetra.Dornezo.Configurator.Policy;
    #endregion

    /// <summary>
    /// Определяет информацию о приложении
    /// </summary>
    public interface IApplicationInformation
    {
        /// <summary>
        /// учетная запись пользователя
        /// </summary>
        Account Account { get; set; }
        /// <summary>
        /// режим работы приложерния
        /// </summary>
        AppWorkMode Mode { get; set; }
    }
}
