namespace Valbetra.Dornezo.Configurator.DeviceLogsManager
{
    #region Using Directives.

    #endregion

    /// <summary>
    /// Событие, через которое передаётся прогресс загрузки
    /// </summary>
    public delegate void LoadProgressEventHandelr(int progress);
}
