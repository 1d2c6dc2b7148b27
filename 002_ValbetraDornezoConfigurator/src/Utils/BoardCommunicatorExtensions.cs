/*
 * Lets callers pass parameters as separate arguments instead of building a collection; each method
 * hands its params array to the communicator's own ParamsWrite or ParamsOnceRead.
 */
using Valbetra.Dornezo.Rtdb;
using Valbetra.Dornezo.Rtdb.Models;

namespace Valbetra.Dornezo.Configurator.Utils
{
    /// <summary>
    /// Single-item and listed forms of the IBoardCommunicator calls.
    /// </summary>
    public static class BoardCommunicatorExtensions
    {
        public static void ParamsWrite(this IBoardCommunicator communicator, params ParameterRawData[] writeData)
        {
            communicator.ParamsWrite(writeData);
        }

        public static void ParamsOnceRead(this IBoardCommunicator communicator, params ParameterNames[] prms)
        {
            communicator.ParamsOnceRead(prms);
        }
    }
}
