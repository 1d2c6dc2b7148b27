namespace Valbetra.Dornezo.Configurator.ViewModels
{
    /// <summary>
    /// Аргументы команды загрузки журнала из установки.
    /// </summary>
    public class LoadRequestCommandEventArgs
    {
        /// <summary>
        /// Инициализирует экземпляр класса <see cref="LoadRequestCommandEventArgs"/>.
        /// </summary>
        public LoadRequestCommandEventArgs()
        {
            // Starts as Rejected, so a handler that sets nothing leaves the request counted as
            // rejected.
            RequestResult = DeviceLogsManager.LogReadRequestResult.Rejected;
        }

        /// <summary>
        /// Получает или задает результат запроса чтения журнала.
        /// </summary>
        public DeviceLogsManager.LogReadRequestResult RequestResult { get; set; }
    }
}
