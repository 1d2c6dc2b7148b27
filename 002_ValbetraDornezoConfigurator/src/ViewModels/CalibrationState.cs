namespace Valbetra.Dornezo.Configurator.ViewModels
{
    /// <summary>
    /// стадия калибровки
    /// </summary>
    public enum CalibrationState
    {
        /// <summary>
        /// первые двадцать четыре часа
        /// </summary>
        Initial,

        /// <summary>
        /// шаг калибровки, еженедельная
        /// </summary>
        Weekly,

        /// <summary>
        /// the first entry of the calibration log: the initial calibration
        /// </summary>
        LastState = Initial,

        /// <summary>
        /// every later entry of the calibration log: a weekly calibration
        /// </summary>
        PreviousState = Weekly
    }
}
