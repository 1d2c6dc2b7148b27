/*
 * Enum list item for IsolationOfHouseKind values; behaviour comes entirely from EnumItemViewModel.
 */
using Valbetra.Dornezo.Rtdb;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public class IsolationItemViewModel : EnumItemViewModel<IsolationOfHouseKind>
    {
    }
}
