using System;

namespace Valbetra.Dornezo.Rtdb
{
    /// <summary>
    /// One row of the live database: a parameter, its schema entry and its current value.
    /// </summary>
    public interface IRtdbRow
    {
        ParameterNames Name { get; }

        IRtdbConfigEntry Config { get; }

        object Data { get; }

        /// <summary>
        /// Raised with the row itself each time a value is stored into it.
        /// </summary>
        event Action<IRtdbRow> Changed;
    }
}
