/*
 * Declares an empty internal view model with no members.
 */
namespace Valbetra.Dornezo.Configurator.ViewModels
{
    class ImportExportViewModel
    {
    }
}
