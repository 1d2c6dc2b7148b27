/*
 * Handler signature that takes the sender and a CalibrationLogReadedEventArgs.
 */
namespace Valbetra.Dornezo.Configurator.DeviceLogsManager
{
    #region Using Directives.


    #endregion

    public delegate void CalibrationLogReadedEventHandler(object sender, CalibrationLogReadedEventArgs arg);
}
