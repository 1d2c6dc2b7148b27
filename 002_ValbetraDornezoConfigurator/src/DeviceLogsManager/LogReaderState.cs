/*
 * Reader status. A failed read stays at Reading, and only Readed exposes data.
 */
namespace Valbetra.Dornezo.Configurator.DeviceLogsManager
{
    internal enum LogReaderState
    {
        NotReaded,

        Reading,

        Readed
    }
}
