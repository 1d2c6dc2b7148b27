namespace Valbetra.Dornezo.Configurator.Policy
{
    /// <summary>
    /// Определяет роли пользователей
    /// </summary>
    public enum Roles
    {
        /// <summary>
        /// без роли
        /// </summary>
        None = 0,

        /// <summary>
        /// простой пользователь
        /// </summary>
        User = 1,

        /// <summary>
        /// Установщик
        /// </summary>
        Installer = 2,

        /// <summary>
        /// адиинистратор
        /// </summary>
        Admin = 3
    }
}
