/*
 * Declares an empty view model class with no members.
 */
namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public class DataLoggingViewModel
    { 
    }
}
