/*
 * Pollution levels 0 to 3, declared from the highest to the lowest.
 */
namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public enum PollutionLevels
    {
        Level3 = 3,
        Level2 = 2,
        Level1 = 1,
        Level0 = 0,
    }
}
