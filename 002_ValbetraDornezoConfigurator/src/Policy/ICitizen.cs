using Valbetra.Dornezo.Configurator.ViewModels;

namespace Valbetra.Dornezo.Configurator.Policy
{
    /// <summary>
    /// Entity that can be controlled by <see cref="IPoliceman"/>
    /// (e.g. <see cref="UnitSettingsViewModel"/>)
    /// </summary>
    public interface ICitizen
    {
        /// <summary>
        /// Allocate citizen
        /// </summary>
        void Arrest();

        /// <summary>
        /// Release allocated citizen
        /// </summary>
        void Release();

        /// <summary>
        /// Is marked as busy
        /// </summary>
        bool IsBusy { get; set; }

        /// <summary>
        /// Is marked as free
        /// </summary>
        bool IsFree { get; }

        /// <summary>
        /// Citizen id to mark on side bar items
        /// </summary>
        CitizenId Id { get; }
    }
}
