namespace Valbetra.Dornezo.Configurator.Models
{
    /// <summary>
    /// Describes app work mode
    /// </summary>
    public enum AppWorkMode
    {
        /// <summary>
        /// Work with device throw highway tower
        /// </summary>
        Board,
        /// <summary>
        /// Work with some demo data
        /// </summary>
        Demo,
        /// <summary>
        /// Reset data when factory reset is applying
        /// </summary>
        FactoryReset
    }
}
