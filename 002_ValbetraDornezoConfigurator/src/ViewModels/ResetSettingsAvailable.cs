/*
 * Whether a settings reset is permitted: 0 allows it and 1 prohibits it.
 */
namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public enum ResetSettingsAvailable
    {
        Allowed = 0,
        Prohibited = 1,
    }
}
