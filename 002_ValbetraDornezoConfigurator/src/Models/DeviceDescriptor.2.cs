/*
 * Holds device details in plain settable properties with no validation: port, serial, board name,
 * versions, system type and customer id.
 */
namespace Valbetra.Dornezo.Configurator.Models
{
	public class DeviceDescriptor
	{
		public string Port { get; set; }
		public string Serial { get; set; }
		public string BoardName { get; set; }
		public uint RtdbGenerateVersion { get; set; }
		public string FirmwareVersion { get; set; }
		public int SystemType { get; set; }
		public uint CustomerId { get; set; }
	}
}
