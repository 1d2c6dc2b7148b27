/*
 * Temperature check result: 0 is Ok, and values 1 to 3 name kinds of error.
 */
namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public enum TepmeratureErrors
    {
        Ok = 0,
        Incorrect = 1,
        ToSmall = 2,
        ToBig = 3,
    }
}
