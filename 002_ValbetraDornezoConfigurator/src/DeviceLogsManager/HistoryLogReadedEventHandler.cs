/*
 * Handler signature that takes the sender and a HistoryLogReadedEventArgs.
 */
namespace Valbetra.Dornezo.Configurator.DeviceLogsManager
{
    #region Using Directives.


    #endregion

    public delegate void HistoryLogReadedEventHandler(object sender, HistoryLogReadedEventArgs arg);
}
