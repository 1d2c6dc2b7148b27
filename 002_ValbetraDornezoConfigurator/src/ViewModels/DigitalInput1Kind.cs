/*
 * Options for digital input 1, valued from 0 in declaration order, from SmokeAlarm to
 * Userdefined2.
 */
namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public enum DigitalInput1Kind
    {
        SmokeAlarm,

        FanStepZero,

        FanStepOne,

        FanStepTwo,

        FanStepThree,

        FanStepFour,

        HigWaterLevel,

        SafetyShutdown,

        Kitchen1,

        Kitchen2,

        Userdefined1,

        Userdefined2
    }
}
