/*
 * Handler signature that takes the sender and an FPCTestLogReadedEventArgs.
 */
namespace Valbetra.Dornezo.Configurator.DeviceLogsManager
{
    #region Using Directives.
    #endregion
    public delegate void FPCTestLogReadedEventHandler(object sender, FPCTestLogReadedEventArgs arg);
}
