/*
 * Callback whose first argument is the exhaust value and whose second is the supply value.
 */
namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public delegate void SupplyExhaustValueChangedHandler(double exhoust, double supply);
}
