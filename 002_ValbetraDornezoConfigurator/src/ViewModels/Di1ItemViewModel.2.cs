/*
 * Enum item for digital input 1 kinds, with a settable FirePlaceIsPresent flag.
 */
namespace Valbetra.Dornezo.Configurator.ViewModels
{
   public class Di1ItemViewModel:EnumItemViewModel<DigitalInput1Kind>
    {
       public bool FirePlaceIsPresent
       {
           get;
           set;
       }
    }
}
