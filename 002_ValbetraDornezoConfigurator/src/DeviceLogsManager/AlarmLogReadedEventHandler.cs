/*
 * Handler signature that takes the sender and an AlarmLogReadedEventArgs.
 */
namespace Valbetra.Dornezo.Configurator.DeviceLogsManager
{
    #region Using Directives.


    #endregion

    public delegate void AlarmLogReadedEventHandler(object sender, AlarmLogReadedEventArgs arg);
}
