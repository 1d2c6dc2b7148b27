/*
 * Finds connected boards by probing every serial port with Modbus RTU reads and reads or writes
 * 32-bit parameters as register pairs. FindDevice opens a transport per port and reads the serial
 * number, board name, versions, system type and customer number through GetUintFromBoard. It
 * collects a descriptor for each port that answers every read. GetUintFromBoard and SetUintToBoard
 * look up or compute a register address from a parameter name and move each value as two 16-bit
 * registers, low word first. A probe also writes customer and bypass values into the static
 * SystemNumberRtdbDataHandler fields, so that shared state reflects the last port probed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO.Ports;
using System.Text;
using System.Windows;
using Valbetra.Dornezo.Configurator.ViewModels;
using Valbetra.Dornezo.Core;
using Valbetra.Dornezo.Rtdb;
using Ektos.Communication.Modbus.DataTypes;
using Ektos.Communication.Modbus.Messages;
using Ektos.Communication.Modbus.Transports;
using Ektos.Communication.Serial;
using Microsoft.Practices.Unity;
using NLog;
using Valbetra.Dornezo.Configurator.Properties;

namespace Valbetra.Dornezo.Configurator.Models
{
    public class DeviceRunner : IDeviceRunner
    {
        private const byte ModbusSlaveAddress = 1;
        private readonly Logger logger = LogManager.GetCurrentClassLogger();
        private static object lockObject;
        private readonly RtdbConstStorage rtdbShema;
        public string PortName { get; private set; }

        /// <summary>
        /// The register schema comes from the Unity container, and GetUintFromBoard relies on it
        /// for every address lookup.
        /// </summary>
        public DeviceRunner()
        {
            lockObject = new object();
            rtdbShema = InstanceManager.Container.Resolve<RtdbConstStorage>();
        }

        /// <summary>
        /// Tries every serial port and returns descriptors for those that answered; the list is
        /// never null and is empty when no port responds or enumeration fails.
        /// </summary>
        [Localizable(false)]
        public IList<DeviceDescriptor> FindDevice()
        {
            List<DeviceDescriptor> deviceDescriptors = new List<DeviceDescriptor>();
            lock (lockObject)
            {
                try
                {
                    string[] portNames = SerialPort.GetPortNames();
                    PortName = string.Empty;
                    foreach (string portName in portNames)
                    {
                        logger.Debug("Checking {0}", portName);

                        ModbusSerialTransport tmptransport = null;
                        try
                        {
                            // Each port is probed at 115200 baud with one-second read and write
                            // timeouts, so a silent port costs about a second before its first
                            // read throws.
                            tmptransport = new ModbusSerialTransport(new SerialPortWrapper
                            {
                                PortName = portName,
                                BaudRate = 115200,
                                ReadTimeout = 1000,
                                WriteTimeout = 1000
                            });

                            // The serial number is read as two 32-bit halves, combined below.
                            uint serialNumberH = GetUintFromBoard(tmptransport, ParameterNames.SerialNumberH);
                            uint serialNumberL = GetUintFromBoard(tmptransport, ParameterNames.SerialNumberL);
                            uint serialN1 = GetUintFromBoard(tmptransport, ParameterNames.SerialN1);
                            uint serialN2 = GetUintFromBoard(tmptransport, ParameterNames.SerialN2);
                            uint serialN3 = GetUintFromBoard(tmptransport, ParameterNames.SerialN3);
                            uint serialN4 = GetUintFromBoard(tmptransport, ParameterNames.SerialN4);
                            uint serialN5 = GetUintFromBoard(tmptransport, ParameterNames.SerialN5);
                            uint serialN6 = GetUintFromBoard(tmptransport, ParameterNames.SerialN6);
                            uint serialN7 = GetUintFromBoard(tmptransport, ParameterNames.SerialN7);
                            uint serialN8 = GetUintFromBoard(tmptransport, ParameterNames.SerialN8);
                            // Eight 32-bit words hold the board name as text.
                            string name = RtdbDataConverter.GetString(new uint[]
                            {serialN1, serialN2, serialN3, serialN4, serialN5, serialN6, serialN7, serialN8});

                            uint radvar = GetUintFromBoard(tmptransport, ParameterNames.RevisionRegister);
                            uint radvar2 = GetUintFromBoard(tmptransport, ParameterNames.FirmwareVersion);

                            // The system type is the top byte of the SystemId value; e.g.
                            // 0x05000000 gives 5.
                            byte systemType = (byte) (GetUintFromBoard(tmptransport, ParameterNames.SystemId) >> 24);
                            uint customerId = GetUintFromBoard(tmptransport, ParameterNames.SystemNumber);
                            // Static state written for every port that gets this far, so after a
                            // scan it holds the last such port's values.
                            SystemNumberRtdbDataHandler.CustomerID = customerId;
                            // The high half shifts into the upper 32 bits; e.g. H = 1 and L = 2
                            // give 0x0000000100000002.
                            string serialNumber =
                                SystemNumberRtdbDataHandler.ToFormatString(((ulong) serialNumberL & 0xFFFFFFFF) |
                                                                           ((ulong) serialNumberH << 32));
                            SystemNumberRtdbDataHandler.BypassState = GetUintFromBoard(tmptransport, ParameterNames.ByPassMobeStop);
                            
                            deviceDescriptors.Add(new DeviceDescriptor
                            {
                                Port = portName,
                                Serial = serialNumber,
                                BoardName = name,
                                RtdbGenerateVersion = radvar,
                                FirmwareVersion = RtdbDataConverter.GetFirmvareVersion(radvar2),
                                SystemType = systemType,
                                CustomerId = customerId
                            });
                            // The transport is disposed on success and in the catch, so each port
                            // is released before the next one is opened.
                            tmptransport.Dispose();
                        }
                        catch (Exception ex1)
                        {
                            // A failed read on one port only skips that port; the scan goes on
                            // with the rest.
                            if (tmptransport != null)
                            {
                                tmptransport.Dispose();
                            }
                            logger.DebugException(portName + " failed.", ex1);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Enumeration failures are logged and shown, and the descriptors gathered so
                    // far are still returned.
                    logger.ErrorException("Port enumeration exception", ex);
                    CustomMessageBox.Show(Resources.DeviceRunner_PortEnumerationExceptionMessage + ex.Message,
                        Resources.DeviceRunner_PortEnumerationExceptionMessageTitle, MessageBoxButton.OK);

                }
                return deviceDescriptors;
            }
        }

        /// <summary>
        /// Reads the low byte of the revision register and packs it with its complement into a
        /// 32-bit value that it writes back.
        /// </summary>
        public void TestOnPTS(ModbusSerialTransport tmptransport)
        {
            uint XXX_reg = GetUintFromBoard(tmptransport, ParameterNames.CoolingCompressorRunningTime);
            uint YYY_reg = GetUintFromBoard(tmptransport, ParameterNames.HeatingCompressorRunningTime);

            uint InputValue = GetUintFromBoard(tmptransport, ParameterNames.RevisionRegister) & 0x0000000ff;
            uint InputValue_neg = ~InputValue;
            // The complemented low byte goes in bits 8-15 and the original byte in bits 0-7; e.g.
            // 0x12 gives 0xED12.
            uint YYY_tmp = (InputValue_neg & 0x000000FF) * 0x00000100 + (InputValue & 0x000000FF);
            // Subtraction binds before the mask, so the upper half is (value - 0xE21B) & 0xFFFF;
            // 0xED12 gives 0x0AF7ED12.
            uint YYY_out = (0x0000FFFF & YYY_tmp - 0x0000E21B) * 0x00010000 + YYY_tmp;

            // The packed value is written, then the cooling parameter is read once more.
            SetUintToBoard(tmptransport, ParameterNames.HeatingCompressorRunningTime, YYY_out);
            uint YYY_get = GetUintFromBoard(tmptransport, ParameterNames.CoolingCompressorRunningTime);

        }

        /// <summary>
        /// Reads two holding registers starting at the schema entry's parameter number times two
        /// and joins them into one uint, the first register as the low word; e.g. 0x1234 then
        /// 0x0001 give 0x00011234. Transport and parse exceptions are not caught here.
        /// </summary>
        private uint GetUintFromBoard(ModbusSerialTransport transp, ParameterNames name)
        {
            var confEntry = rtdbShema.GetEntry(name);

            byte[] response = new X03RtuRequestMessage(
                ModbusSlaveAddress,
                new Word((int)confEntry.Parameter * 2),
                new Word(2)).ToBytes();

            X03RtuResponseMessage transmitterResponse = MessageParser.ParseToX03RtuResponse(transp.Send(response));


            var buffer = new byte[sizeof(UInt32)];

            // Copies two bytes of each register value in BitConverter order, so the result assumes
            // a little-endian machine.
            System.Buffer.BlockCopy(BitConverter.GetBytes(transmitterResponse.RegistersData[0].Value), 0, buffer, 0, 2);
            Buffer.BlockCopy(BitConverter.GetBytes(transmitterResponse.RegistersData[1].Value), 0, buffer, 2, 2);

            return BitConverter.ToUInt32(buffer, 0);
        }
        /// <summary>
        /// Writes a uint as two registers with function 0x10 and returns true only when the device
        /// answers without a Modbus exception.
        /// </summary>
        private bool SetUintToBoard(ModbusSerialTransport transp, ParameterNames Parameter, uint value)
        {
            try
            {
                byte registerDataCount = 2;

                var registerAddress = (int)Parameter * 2;

                byte[] response = new X10RtuRequestMessage(
                    ModbusSlaveAddress,
                    new Word(registerAddress),
                    new Word(registerDataCount),
                    new[] { new Word((ushort)(value & 0xFFFF)), new Word((ushort)((value >> 16) & 0xFFFF)) }).ToBytes();

                X10RtuResponseMessage xxx = MessageParser.TryParseToX10RtuResponse(transp.Send(response));
                if (!xxx.IsException)
                {
                    return true;
                }
            }
            catch (Exception)
            {
            }
            // Any thrown exception is swallowed, so a failed send and an exception reply both come
            // back as false.
            return false;
        }
    }
}
