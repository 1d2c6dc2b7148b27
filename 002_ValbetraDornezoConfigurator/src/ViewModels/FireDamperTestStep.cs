/*
 * Six fire damper test steps, valued 0 to 5 in order.
 */
namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public enum FireDamperTestStep
    {
        Step0 = 0,
        Step1 = 1,
        Step2 = 2,
        Step3 = 3,
        Step4 = 4,
        Step5 = 5,
    }
}
