/*
 * Reads a byte address range of device memory over a transport into a word buffer. SetDevice must
 * supply the transport first. ReadDataFromDevice then maps the range to device files and requests
 * every file in blocks of up to 32 registers, retrying failed blocks. It collects the replies in
 * one temporary buffer and cuts the requested range out of it. A ProgressMaster receives the
 * running register count. GetOutBuffer returns data only after a fully successful read.
 */
namespace Valbetra.Dornezo.Configurator.DeviceLogsManager
{
    #region Using Directives.

    using System;
    using Ektos.Communication.Core;
    using Ektos.Communication.Modbus.DataTypes;
    using Ektos.Communication.Modbus.Messages;
    using NLog;
    #endregion
    internal abstract class LogReader
    {
        #region Static fields.

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        protected const byte ModbusSlaveAddress = 0x01;
        /// <summary>
        /// Bytes per device file: 9999 two-byte registers. A byte address divided by this value
        /// gives the zero-based file index.
        /// </summary>
        protected const int FileSize = 19998;
        protected const int EndRecordNumberInFile = 9999;
        /// <summary>
        /// Registers per request. The last block of each file holds only 9999 - 9984 = 15
        /// registers.
        /// </summary>
        protected const int RecordLength = 32;
        #endregion
        #region Instance fields
        /// <summary>
        /// Exclusive upper bound of the zero-based file loop. Each read replaces the initial 13.
        /// </summary>
        private int _endFileNumber = 13;
        private readonly int _endAdrs;
        private readonly int _startAdrs;

        private int _firstFile;
        private ITransport _transport;
        private Word[] _outBuffer;

        #endregion

        #region ctor
        /// <summary>
        /// Both addresses are inclusive byte offsets, so the output holds (end - start + 1) / 2
        /// words.
        /// </summary>
        protected LogReader(int startAddress, int endAddress)
        {
            _startAdrs = startAddress;
            _endAdrs = endAddress;
            _outBuffer = null;
            _transport = null;
            State = LogReaderState.NotReaded;
        }
        #endregion

        #region State

        /// <summary>
        /// A failed read leaves the state at Reading, so GetOutBuffer keeps returning null.
        /// </summary>
        internal LogReaderState State { get; private set; }

        #endregion

        #region Public methods

        /// <summary>
        /// Returns the reader's own array, not a copy, and only in the Readed state.
        /// </summary>
        public Word[] GetOutBuffer()
        {
            if (State != LogReaderState.Readed)
                return null;
            return _outBuffer;
        }

        /// <summary>
        /// Example: start 20000 and end 20099 give first file 1 and end file ceil(20099 / 19998) =
        /// 2. That makes a 50-word output, a full read of device file 2, and a copy that starts at
        /// word (20000 - 19998) / 2 = 1.
        /// </summary>
        public bool ReadDataFromDevice(ProgressMaster pm)
        {
            bool isOk = true;
            // _transport is dereferenced here, so SetDevice must already have been called.
            if (!_transport.IsConnected)
                _transport.Connect();
            State = LogReaderState.Reading;
            _firstFile = _startAdrs / FileSize;
            _endFileNumber = (int)Math.Ceiling(_endAdrs / (double)FileSize);
            _outBuffer = new Word[(_endAdrs - _startAdrs + 1) / 2];

            var writeIndex = 0;

            // вычиссляем размер нашего буфера
            var overallLength = ((_endFileNumber - _firstFile) * EndRecordNumberInFile);
            // The buffer holds whole files of 9999 words, because reading always starts at record
            // 0 of the first file.
            var temporaryBuffer = new Word[overallLength];

            // The maximum equals the total register count, so progress reports become percentages.
            pm.SetMax((_endFileNumber - _firstFile) * EndRecordNumberInFile);
            var totalRead = 0;
            // читаем регистры в цикле начиная с первого файла и до конечного
            for (var f = _firstFile; f < _endFileNumber; f++)
            {
                // признак прерванного чтения текущего файла
                var fileAborted = false;

                // каждый файл содержит 9999 регистров
                for (var rec = 0; rec < EndRecordNumberInFile; rec += RecordLength)
                {
                    // сколько раз мы попробовали считать данные за текущий заход
                    var readAttempts = 0;

                    while (true)
                    {
                        try
                        {
                            // сообщаем о прогрессе чтения
                            pm.RaiseProgressChanged(totalRead);
                            totalRead += RecordLength;

                            // вычисляем размер блока
                            var count = rec + RecordLength >= EndRecordNumberInFile
                                ? EndRecordNumberInFile - rec
                                : RecordLength;

                            // запрос данных модулю
                            var message = new X14RtuRequestMessage(
                                ModbusSlaveAddress,
                                new[] { new X14RtuSubRequest(new Word(f + 1), new Word(rec), new Word(count)) });

                            // посылка запроса и получение ответа
                            var response = MessageParser.TryParseToX14RtuResponse(_transport.Send(message.ToBytes()));
                            // A reply flagged as an exception is resent with the same request
                            // while readAttempts stays below five.
                            while (response.IsException && readAttempts < 5)
                            {
                                readAttempts++;
                                response =
                                    MessageParser.TryParseToX14RtuResponse(_transport.Send(message.ToBytes()));
                            }

                            if (!response.IsException)
                            {
                                if (response.IsParseSuccess)
                                {
                                    var responseMessage = response.Message as X14RtuResponseMessage;

                                    // A parsed reply of any other message type aborts the file,
                                    // just like a failed reply.
                                    if (responseMessage != null)
                                        foreach (var item in responseMessage.SubResponses)
                                            try
                                            {
                                                // writeIndex keeps growing across blocks and files,
                                                // so registers are stored in the order they were
                                                // requested.
                                                Array.Copy(item.RegistersData, 0, temporaryBuffer, writeIndex,
                                                    item.RegistersData.Length);
                                                writeIndex += item.RegistersData.Length;
                                            }
                                            catch (Exception e)
                                            {
                                                // A sub-response that does not fit is logged and
                                                // skipped, and isOk stays unchanged.
                                                Logger.Warn("Response x14 not correct!", e);
                                            }
                                    else
                                    {
                                        // Only the rest of this file is skipped. Later files are
                                        // still read, but isOk remains false.
                                        isOk = false;
                                        fileAborted = true;
                                    }
                                }
                                else
                                {
                                    isOk = false;
                                    fileAborted = true;
                                }
                            }
                            else
                            {
                                isOk = false;
                                fileAborted = true;
                            }
                        }
                        catch (Exception e)
                        {
                            Logger.Warn(
                                $"Crash during read! errorCount : {readAttempts}{e.Message}",
                                e);
                            // A thrown error sends the same block again, up to the same resend limit.
                            if (++readAttempts <= 5)
                                continue;
                            // readAttempts is shared with the exception-reply resends, so once the
                            // total passes five the block is abandoned.
                            isOk = false;
                            fileAborted = true;
                        }
                        break;
                    }

                    if (fileAborted)
                        break;
                }
            }

            if (isOk)
            {
                // Converts the start's byte offset inside the first file into a word index.
                Array.Copy(temporaryBuffer, (_startAdrs - (_firstFile * FileSize)) / 2, _outBuffer, 0,
                    _outBuffer.Length);
                State = LogReaderState.Readed;
            }

            return isOk;
        }

        /// <summary>
        /// Must be called before ReadDataFromDevice. A null transport throws.
        /// </summary>
        public void SetDevice(ITransport newTransport)
        {
            if (newTransport == null)
                throw new ArgumentNullException(nameof(newTransport));

            _transport = newTransport;
        }
        #endregion
    }
}
