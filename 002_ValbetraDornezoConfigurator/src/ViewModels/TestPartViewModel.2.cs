using Valbetra.Dornezo.Configurator.Policy;
using Valbetra.Dornezo.Configurator.Properties;
using NLog;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    /// <summary>
    /// Модель представления раздела вкладки "Тест" страницы настроек.
    /// </summary>
    public class TestPartViewModel : CitizenViewModel
    {
        #region Атрибуты (поля)

        private readonly string ttl;
        private readonly ResetSettingsAvailable rsa;

        #endregion // атрибуты
        #region Конструкторы

        /// <summary>
        /// Инициализация экземпляра.
        /// </summary>
        /// <param name="id">Тип раздела.</param>
        /// <param name="canReset">Разрешена команда сброса настроек.</param>
        public TestPartViewModel(CitizenId id, ResetSettingsAvailable canReset) : base(id)
        {
            // Upper-cased with the current culture and computed only once. Title does not follow a
            // later change of culture.
            this.ttl = GetTitle(id).ToUpper();
            this.rsa = canReset;
        }

        #endregion // конструкторы
        #region Свойства (поля данных)

        /// <summary>
        /// Версия прошивки блока DORNEZO-2, версия поддерживаемая клиентом конфигурации.
        /// Значение прошивки для сравнения:
        ///        DORNEZO2_Lite_v2.6.9 - 581
        ///        DORNEZO2_Lite_v2.7.7 - 589
        ///        DORNEZO2_Lite_v2.9.6 - 608
        ///        DORNEZO2_Lite_v3.0.0 - 768
        /// </summary>
        public uint FirmwareVersion { get; set; }

        /// <summary>
        /// Версия прошивки блока DORNEZO-2, поддерживающая конфигурацию 2.6.9.
        /// </summary>
        public readonly uint Version269 = 581;

        /// <summary>
        /// Версия прошивки блока DORNEZO-2, поддерживающая конфигурацию 2.7.7.
        /// </summary>
        public readonly uint Version277 = 589;

        /// <summary>
        /// Версия прошивки блока DORNEZO-2, поддерживающая конфигурацию 2.9.6.
        /// </summary>
        public readonly uint Version296 = 608;

        /// <summary>
        /// Версия прошивки блока DORNEZO-2, поддерживающая конфигурацию 3.0.0.
        /// </summary>
        public readonly uint Version300 = 768;

        #endregion // свойства (поля данных)
        #region Методы

        /// <summary>
        /// Действия при сбросе настроек.
        /// </summary>
        public virtual void OnReset()
        {
        }

        #endregion // методы
        #region Свойства

        /// <summary>
        /// Returns the value passed to the constructor; it never changes afterwards.
        /// </summary>
        internal ResetSettingsAvailable ResetAvialable
        {
            get { return this.rsa; }
        }

        /// <summary>
        /// Заголовок раздела.
        /// </summary>
        public string Title
        {
            get { return this.ttl; }
        }

        #endregion // свойства
        #region Методы - расчетные

        /// <summary>
        /// Метод возвращает заголовок раздела в зависимости от его типа.
        /// </summary>
        /// <param name="id">Тип раздела.</param>
        /// <returns>Заголовок раздела.</returns>
        private static string GetTitle(CitizenId id)
        {
            // Only the bypass, preheat and fire damper sections have their own titles. Any other
            // id goes to the default branch.
            switch (id)
            {
                case CitizenId.TestBypass:
                    return Resources.TestTab_Parts_BypassTitle;

                case CitizenId.TestPreheat:
                    return Resources.TestTab_Parts_PreheaterTitle;

                case CitizenId.TestFireDumper:
                    return Resources.TestTab_Parts_FireDumper;

                default:
                    // An unsupported id still gets a title, the enum name, and a warning in the
                    // log instead of an exception.
                    LogManager.GetCurrentClassLogger().Warn("Title of settings part not support.");
                    return id.ToString();
            }
        }

        #endregion // методы - расчетные
    }
}
