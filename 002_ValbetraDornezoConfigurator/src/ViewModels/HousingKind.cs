namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public enum HousingKind
    {
        /// <summary>
        /// Social is 0, so it is also the default value.
        /// </summary>
        Social = 0,
        NonSocial = 1,

        /// <summary>
        /// no kind chosen
        /// </summary>
        Unknown = -1,
    }
}
