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
        Weekly
    }
}
