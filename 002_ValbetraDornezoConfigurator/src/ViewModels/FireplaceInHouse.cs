/*
 * Two-valued fireplace setting: NotPresent is 0 and Present is 1.
 */
namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public enum FireplaceInHouse
    {
        NotPresent = 0,
        Present = 1,
    }
}
