/*
 * Twelve kinds for digital input 2, valued 0 to 11 without gaps, so each value matches its
 * declaration position.
 */
namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public enum DigitalInput2Kind
    {
        SmokeAlarm = 0,
        FanStepZero = 1,
        FanStepOne = 2,
        FanStepTwo = 3,
        FanStepThree = 4,
        FanStepFour = 5,
        HigWaterLevel = 6,
        SafetyShutdown = 7,
        Kitchen1 = 8,
        Kitchen2 = 9,
        Userdefined1 = 10,
        Userdefined2 = 11,
    }
}
