/*
 * Manual calibration steps, valued 0 to 10 in declaration order.
 */
namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public enum ManualCalibSteps
    {
        Enter = 0,
        AB = 1,
        CountDown = 2,
        ConMenEx = 3,
        EntDesEx = 4,
        AdjEx = 5,
        ConMenSp = 6,
        EntDesSp = 7,
        AnjSp = 8,
        Exit = 9,
        Repeat = 10,
        /// <summary>
        /// Alias of Repeat, so both equal 10, the highest step value.
        /// </summary>
        Last = Repeat,
    }
}
