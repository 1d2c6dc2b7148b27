/*
 * Item type for Di2ViewModelManager lists; FirePlaceIsPresent is read when a kitchen kind gets
 * selected.
 */
namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public class Di2ItemViewModel : EnumItemViewModel<DigitalInput2Kind>
    {
        public bool FirePlaceIsPresent { get; set; }
    }
}
