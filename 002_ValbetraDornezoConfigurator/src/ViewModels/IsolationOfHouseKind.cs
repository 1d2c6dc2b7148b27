namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public enum IsolationOfHouseKind
    {
        /// <summary>
        /// Good is 0, so it is also the default value.
        /// </summary>
        Good = 0,
        Poor = 1,

        /// <summary>
        /// no kind chosen or matched
        /// </summary>
        Unknown = -1,
        NotDefined = Unknown,
    }
}
