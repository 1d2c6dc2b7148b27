using System.Collections.Generic;
using Valbetra.Dornezo.Rtdb;

namespace Valbetra.Dornezo.Configurator.Models
{
    /// <summary>
    /// Describes object, that is involved in certain RTDB params polling/writing
    /// </summary>
    public interface IRtdbDependent
    {
        /// <summary>
        /// Get list of params that must be read for this object
        /// </summary>
        /// <returns>params list</returns>
        IEnumerable<ParameterNames> GetDependending();

        /// <summary>
        /// Incapsulate data manager inside, for polling / writing
        /// params, from / to device
        /// </summary>        
        void SetDepending(DataManager dataManager);
    }
}
