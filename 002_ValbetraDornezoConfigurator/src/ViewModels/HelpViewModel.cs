using System.Reflection;
using Valbetra.Dornezo.Configurator.Policy;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    /// <summary>
    /// Модель представления справки.
    /// </summary>
    public class HelpViewModel : CitizenViewModel, IHelpViewModel
    {
        private readonly System.Version version;

        /// <summary>
        /// Инициализирует экземпляр класса <see cref="HelpViewModel"/>.
        /// </summary>
        public HelpViewModel()
            : base(CitizenId.TabAbout)
        {
            // Read once, from the assembly that contains this class, at construction.
            version = Assembly.GetExecutingAssembly().GetName().Version;
        }

        #region IHelpViewModel

        /// <summary>
        /// Возвращает строку с версией ПО.
        /// </summary>
        public string Version
        {
            get { return version.ToString(); }
        }

        #endregion
    }
}
