namespace Valbetra.Dornezo.Configurator.ViewModels
{
    /// <summary>
    /// Определяет, 
    /// как отображать линии на экране 
    /// </summary>
    public enum AirFlowSelection
    {
        /// <summary>
        /// не отображать
        /// </summary>
        None,

        /// <summary>
        /// картинкой
        /// </summary>
        Image,

        /// <summary>
        /// в паре цифр 50/50
        /// </summary>
        Pair,

        /// <summary>
        /// в формате скорости воздуха
        /// </summary>
        Speed
    }
}
