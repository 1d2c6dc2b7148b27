/*
 * Enum list item for HousingKind values; all behaviour comes from EnumItemViewModel.
 */
namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public class HousingItemViewModel : EnumItemViewModel<HousingKind>
    {
    }
}
