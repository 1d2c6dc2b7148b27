/*
 * List item for FireplaceInHouse values. It adds nothing to the generic value-and-title item.
 */
namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public class FireplaceItemViewModel : EnumItemViewModel<FireplaceInHouse>
    {
       
    }
}
