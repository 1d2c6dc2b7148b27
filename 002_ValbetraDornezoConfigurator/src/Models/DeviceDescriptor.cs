/*
 * A plain data holder for one board that answers on a serial port, filled in by
 * DeviceRunner.FindDevice.
 */
namespace Valbetra.Dornezo.Configurator.Models
{
    public class DeviceDescriptor
    {
        public int SystemType { get; set; }

        public string BoardName { get; set; }

        public string FirmwareVersion { get; set; }

        public string Port { get; set; }

        public string Serial { get; set; }

        public uint CustomerId { get; set; }

        public uint RtdbGenerateVersion { get; set; }
    }
}
