/*
 * Eleven firmware update steps, valued 0 to 10 in order, from Enter to Finish; SaveRtdb comes
 * before Restart and LoadRtdb after ConnectUSB.
 */
namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public enum FirmwareUpdateSteps
    {
        Enter = 0,
        SaveRtdb = 1,
        Restart = 2,
        Clean = 3,
        Copy = 4,
        DisconnectUSB = 5,
        PowerOff = 6,
        Updating = 7,
        ConnectUSB = 8,
        LoadRtdb = 9,
        Finish = 10,
    }
}
