/*
 * A fixed set of parameter names read by index; the base class copies the given sequence once, at
 * construction.
 */
using System.Collections.Generic;
using Valbetra.Dornezo.Rtdb;

namespace Valbetra.Dornezo.Configurator.Utils
{
    public class SubscribParameters : Core.Containers.ReadOnlyArray<ParameterNames>
    {
        public SubscribParameters(IEnumerable<ParameterNames> elements)
            : base(elements)
        {
        }
    }
}
