namespace Valbetra.Dornezo.Configurator.Policy
{
    /// <summary>
    /// Helps to mark entities as busy or free due to user's permissions limitations
    /// </summary>
    public interface IPoliceman
    {
        /// <summary>
        /// Verify role permissions
        /// </summary>
        void Raid();

        /// <summary>
        /// Register entity inside
        /// </summary>
        /// <param name="tabCitizen">Entity to register</param>
        void Register(ICitizen tabCitizen);

        /// <summary>
        /// Mark filtered entities as busy / free in corespond with permissions
        /// </summary>
        /// <param name="value">Busy flag to set</param>
        /// <param name="filter">Entities to mark</param>
        void SetBusy(bool value, params CitizenId[] filter);

        /// <summary>
        /// Set actual role
        /// </summary>
        void SetRole(Roles newRole);
    }
}
