/*
 * Finds boards on serial ports over Modbus RTU and reads or writes 32-bit RTDB parameters on them.
 * FindDevice tries each port in turn and reads the serial number, name, versions, system type and
 * customer id through GetUintFromBoard. It collects one DeviceDescriptor for each port that
 * answers every read. Each parameter takes two consecutive 16-bit registers, starting at twice its
 * index, low word first; GetUintFromBoard and SetUintToBoard both use that layout. FindDevice also
 * writes the customer id and bypass state into static members of SystemNumberRtdbDataHandler, so
 * those keep the values of the last board that got that far.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO.Ports;
using System.Threading;
using System.Windows;
using Valbetra.Dornezo.Configurator.Properties;
using Valbetra.Dornezo.Configurator.ViewModels;
using Valbetra.Dornezo.Core;
using Valbetra.Dornezo.Rtdb;
using Ektos.Communication.Modbus.DataTypes;
using Ektos.Communication.Modbus.Messages;
using Ektos.Communication.Modbus.Transports;
using Ektos.Communication.Serial;
using Unity;
using NLog;

namespace Valbetra.Dornezo.Configurator.Models
{
    public class DeviceRunner : IDeviceRunner
    {
        #region Constants

        /// <summary>
        /// The unit address sent in every request, so only a board answering at address 1 is found.
        /// </summary>
        private const byte ModbusSlaveAddress = 1;
        private readonly Logger logger = LogManager.GetCurrentClassLogger();
        private static object lockObject;
        /// <summary>
        /// The schema resolved from the Unity container; GetUintFromBoard uses it to map a
        /// ParameterNames value to the entry whose Parameter gives the register address.
        /// </summary>
        private readonly RtdbConstStorage rtdbShema;

        #endregion Constants

        #region Contructor

        public DeviceRunner()
        {
            lockObject = new object();

            this.rtdbShema = InstanceManager.Container.Resolve<RtdbConstStorage>();
        }

        #endregion Contructor

        #region Properties

        /// <summary>
        /// Cleared at the start of each FindDevice and not assigned anywhere else in this class.
        /// </summary>
        public string PortName { get; private set; }

        #endregion Properties

        #region Public methods

        [Localizable(false)]
        public IList<DeviceDescriptor> FindDevice()
        {
            var result = new List<DeviceDescriptor>();

            lock (lockObject)
            {
                try
                {
                    // Get List off Port names;
                    var portNames = SerialPort.GetPortNames();
                    PortName = string.Empty;

                    foreach (var portName in portNames)
                    {
                        logger.Debug("Checking {0}", portName);

                        // Declared outside the try so the catch can dispose a transport that was
                        // created before a read threw.
                        ModbusSerialTransport tmptransport = null;
                        try
                        {
                            // Every port is opened at 115200 baud with 1000 ms timeouts. If any
                            // read on a port throws, the inner catch logs it and the scan moves on
                            // to the next port.
                            var serialport = new SerialPortWrapper
                            {
                                PortName = portName, 
                                BaudRate = 115200, 
                                ReadTimeout = 1000, 
                                WriteTimeout = 1000
                            };


                            tmptransport = new ModbusSerialTransport(serialport);

                            // The serial number comes as two 32-bit halves, joined below as high
                            // << 32 | low. For example, high 0x1 and low 0x2 give 0x100000002.
                            var serialLow = GetUintFromBoard(tmptransport, ParameterNames.SerialNumLow);
                            var serialHigh = GetUintFromBoard(tmptransport, ParameterNames.SerialNumHigh);
                            
                            // Eight 32-bit words carry the board name, which
                            // RtdbDataConverter.GetString turns into text.
                            var nameCode0 = GetUintFromBoard(tmptransport, ParameterNames.BoardName0Code);
                            var nameCode1 = GetUintFromBoard(tmptransport, ParameterNames.BoardName1Code);
                            var nameCode2 = GetUintFromBoard(tmptransport, ParameterNames.BoardName2Code);
                            var nameCode3 = GetUintFromBoard(tmptransport, ParameterNames.BoardName3Code);
                            var nameCode4 = GetUintFromBoard(tmptransport, ParameterNames.BoardName4Code);
                            var nameCode5 = GetUintFromBoard(tmptransport, ParameterNames.BoardName5Code);
                            var nameCode6 = GetUintFromBoard(tmptransport, ParameterNames.BoardName6Code);
                            var nameCode7 = GetUintFromBoard(tmptransport, ParameterNames.BoardName7Code);
                            

                            var boardName = RtdbDataConverter.GetString(nameCode0, nameCode1, nameCode2, nameCode3, nameCode4, nameCode5, nameCode6, nameCode7);
                            var rtdbGenerateVersion = GetUintFromBoard(tmptransport, ParameterNames.RtdbGenaratedVersion);
                            var firmwareVersion = GetUintFromBoard(tmptransport, ParameterNames.SoftTypeLow);
                            // Only the top byte of SystemId is kept. For example, 0x05AABBCC >> 24
                            // gives 5.
                            var systemType = (byte)(GetUintFromBoard(tmptransport, ParameterNames.SystemId) >> 24);
                            var customerId = GetUintFromBoard(tmptransport, ParameterNames.CustomerId);
                            // These static assignments are shared state and are overwritten by
                            // every board whose reads get this far.
                            SystemNumberRtdbDataHandler.CustomerID = customerId;
                            var serial = SystemNumberRtdbDataHandler.ToFormatString((((ulong)(serialHigh)) << 32) | serialLow);
                            SystemNumberRtdbDataHandler.BypassState = GetUintFromBoard(tmptransport, ParameterNames.BypassState);
                            
                            // Reached only when every read above succeeded, so a descriptor is
                            // never added half filled.
                            result.Add(
                                new DeviceDescriptor
                                {
                                    Port = portName,
                                    Serial = serial,
                                    BoardName = boardName,
                                    RtdbGenerateVersion = rtdbGenerateVersion,
                                    FirmwareVersion = RtdbDataConverter.GetFirmvareVersion(firmwareVersion),
                                    SystemType = systemType,
                                    CustomerId = customerId
                                });
                            tmptransport.Dispose();
                        }
                        catch (Exception ex)
                        {
                            if (tmptransport != null)
                                tmptransport.Dispose();
                            logger.Debug(portName + " failed.", ex);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Only exceptions outside the per-port try reach here, such as one from
                    // GetPortNames. The user gets a message box and the list is still returned.
                    logger.Error("Port enumeration exception", ex);
                    CustomMessageBox.Show(
                        Resources.DeviceRunner_PortEnumerationExceptionMessage + ex.Message,
                        Resources.DeviceRunner_PortEnumerationExceptionMessageTitle,
                        MessageBoxButton.OK);
                }

                return result;
            }
        }

        /// <summary>
        /// Reads ConTemperature and TestPts and discards both results. Builds a word from the low
        /// byte of RtdbGenaratedVersion and writes it to TestPts. Then it waits a second and reads
        /// ConTemperature again. The write result is ignored; a failed read throws to the caller.
        /// </summary>
        public void TestOnPTS(ModbusSerialTransport tmptransport)
        {
            GetUintFromBoard(tmptransport, ParameterNames.ConTemperature);
            GetUintFromBoard(tmptransport, ParameterNames.TestPts);

            ulong m = GetUintFromBoard(tmptransport, ParameterNames.RtdbGenaratedVersion);
            // Trace for a low byte of 0x12: mTime1's low byte is 0xED, and temp = 0xED * 256 +
            // 0x12 = 0xED12 (60690). The high word is (60690 - 57835) & 0xffff = 0x0B27, so z_bits
            // = 0x0B27ED12.
            uint mTime2 = (uint)(m & 0xff);
            uint mTime1 = ~mTime2;

            uint temp = ((mTime1 & 0xff) * 256) + (mTime2 & 0xff);

            uint z_bits = (uint)((((temp - 57835) & 0xffff) * 65536) + temp);

            SetUintToBoard(tmptransport, ParameterNames.TestPts, z_bits);
            Thread.Sleep(1000);
            GetUintFromBoard(tmptransport, ParameterNames.ConTemperature);
        }

        /// <summary>
        /// Writes zero to TestPts, waits a second, and reads ConTemperature. The write result and
        /// the read value are both ignored.
        /// </summary>
        public void TestOffPTS(ModbusSerialTransport tmptransport)
        {
            SetUintToBoard(tmptransport, ParameterNames.TestPts, (uint)0);
            Thread.Sleep(1000);
            GetUintFromBoard(tmptransport, ParameterNames.ConTemperature);
        }

        /// <summary>
        /// Sends a function 0x03 read for two registers at twice the schema entry's Parameter. On a
        /// little-endian machine it joins the two registers with the first as the low 16 bits, so
        /// 0x1234 then 0xABCD give 0xABCD1234. There is no error handling here, so a failed send or
        /// parse throws to the caller.
        /// </summary>
        private uint GetUintFromBoard(ModbusSerialTransport transp, ParameterNames name)
        {
            var rtdb = this.rtdbShema.GetEntry(name);
            var startAddr = (int)rtdb.Parameter * 2;
            var len = 2;

            var reqMsg = new X03RtuRequestMessage(ModbusSlaveAddress, new Word(startAddr), new Word(len));
            var resp = transp.Send(reqMsg.ToBytes());
            var rtuResp = MessageParser.ParseToX03RtuResponse(resp);

            var convertMbBytes = new byte[4];
            Buffer.BlockCopy(BitConverter.GetBytes(rtuResp.RegistersData[0].Value), 0, convertMbBytes, 0, 2);
            Buffer.BlockCopy(BitConverter.GetBytes(rtuResp.RegistersData[1].Value), 0, convertMbBytes, 2, 2);
            return BitConverter.ToUInt32(convertMbBytes, 0);
        }

        /// <summary>
        /// Writes the value with function 0x10 to two registers at twice the enum value, low word
        /// first. Returns true only for a non-exception response. Returns false for a Modbus
        /// exception or for anything that throws.
        /// </summary>
        private bool SetUintToBoard(ModbusSerialTransport transp, ParameterNames Parameter, uint value)
        {
            try
            {
                byte[] sendBuff;
                var startRegAddr = ((int)Parameter) * 2;
                const int regAmount = 2;
                // For example, 0x0B27ED12 is split into the words 0xED12 and 0x0B27.
                var regData = new[] { new Word((ushort)(value & 0xffff)), new Word((ushort)((value >> 16) & 0xffff)) };
                var reqMsg = new X10RtuRequestMessage(ModbusSlaveAddress, new Word(startRegAddr), new Word(regAmount), regData);
                sendBuff = reqMsg.ToBytes();
                var resp = transp.Send(sendBuff);
                var rtuResp = MessageParser.TryParseToX10RtuResponse(resp);

                if (!rtuResp.IsException)
                    return true;
            }
            catch (Exception)
            {
            }
            return false;
        }

        #endregion Public methods
    }
}
