using Valbetra.Dornezo.Rtdb.Models;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    /// <summary>
    /// Модель представления вкладки "Журнал событий".
    /// </summary>
    public class DataLoggingViewModel
    {
        /// <summary>
        /// Инициализирует экземпляр класса <see cref="DataLoggingViewModel"/>.
        /// </summary>
        public DataLoggingViewModel()
        {
        }
    }
}
