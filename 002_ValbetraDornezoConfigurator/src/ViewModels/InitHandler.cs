/*
 * Callback signature carrying maximum and minimum speed, then exhaust and supply speed.
 */
namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public delegate void InitHandler(double speedMax, double speedMin, double exSpeed, double supSpeed);
}
