namespace Valbetra.Dornezo.Configurator.ViewModels
{
    /// <summary>
    /// Определяет вид оси графика
    /// </summary>
    public enum AxisKind
    {
        /// <summary>
        /// температуры
        /// </summary>
        Temperature,

        /// <summary>
        /// вольтаж
        /// </summary>
        Voltage,

        /// <summary>
        /// погрешность температура
        /// </summary>
        TempError,

        /// <summary>
        /// цифровое значение
        /// </summary>
        Digital,

        /// <summary>
        /// Members have no explicit values, so inserting one renumbers every later member, Bypass
        /// included.
        /// </summary>
        Taho,

        Debug,

        Percentages,

        PPM,

        /// <summary>
        /// обходной клапан
        /// </summary>
        Bypass
    }
}
