/*
 * Pollution sensor type: VOC is 0 and CO2 is 1.
 */
namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public enum PoluttionSensorKinde
    {
        VOC = 0,
        CO2 = 1,
    }
}
