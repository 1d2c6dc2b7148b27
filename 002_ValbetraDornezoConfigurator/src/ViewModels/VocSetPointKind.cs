namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public enum VocSetPointKind
    {
        /// <summary>
        /// Low, Medium and High are fixed at 0, 1 and 2.
        /// </summary>
        Low = 0,
        Medium = 1,
        High = 2,

        /// <summary>
        /// no level set yet
        /// </summary>
        ToBeSet = -1,
        None = ToBeSet,
    }
}
