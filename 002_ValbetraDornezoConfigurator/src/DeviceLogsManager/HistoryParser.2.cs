/*
 * Turns a raw block of history-log words read from the device into a HistoryStorage of timestamped
 * entries. ParseData reads a two-word header, splits the rest into fixed-length records that each
 * begin with a 32-bit timestamp, and skips records stamped outside the window from 2015 to two
 * hours past DateCurrent. It unpacks each kept record's data words into 18 slots according to the
 * HistoryMask bits and hands them to a ParseEntry overload, which wraps each value in a UIntParam
 * or FloatParam tagged with its parameter name. Set DateCurrent and HistoryMask before calling
 * ParseData, because both are read for each record.
 */
using System;
using System.Collections.Generic;
using Valbetra.Dornezo.Configurator.Properties;
using Valbetra.Dornezo.Configurator.ViewModels;
using Valbetra.Dornezo.Core;
using Valbetra.Dornezo.Rtdb;
using Valbetra.Dornezo.Rtdb.Logs;
using Valbetra.Dornezo.Rtdb.Models;
using Ektos.Communication.Modbus.DataTypes;
using NLog;

namespace Valbetra.Dornezo.Configurator.DeviceLogsManager
{
    public class HistoryParser
    {
        /// <summary>
        /// Builds an entry from 17 register values, with the timestamp converted by
        /// DateTimeConverter. HALByp_F/R, HALDI1/2, RamIdxRh3Corrected, VOC, HACCO2Val and
        /// PreheaterDutyCycle become UIntParam; the RamIdxT, HALPressIN and HALTaho values become
        /// FloatParam. BypassActualState is not set, so it keeps the HistoryLogEntry default.
        /// </summary>
        public HistoryLogEntry ParseEntry(int timeStamp, ushort prmHalBypF, ushort prmHalBypR, ushort prmHALDI1, ushort prmHALDI2, ushort prmRamIdxT5, ushort prmRamIdxT1, ushort prmRamIdxT2, ushort prmRamIdxT3, ushort prmRamIdxT4, ushort prmHalPressIN1, ushort prmHALPressIN2, ushort prmHALTaho1, ushort prmHALTaho2, ushort prmRamIdxRh3Corrected, ushort prmVOC, ushort prmHACCO2Val, ushort prmPreheaterDutyCycle)
        {
            var item = new HistoryLogEntry(DateTimeConverter.UnixTimeStampToDateTime(timeStamp))
            {
                HALByp_F = new UIntParam(prmHalBypF, ParameterNames.HBFB),
                HALByp_R = new UIntParam(prmHalBypR, ParameterNames.HBRB),
                HALDI1 = new UIntParam(prmHALDI1, ParameterNames.HDIB1),
                HALDI2 = new UIntParam(prmHALDI2, ParameterNames.HDIB2),
                RamIdxT5 = new FloatParam(prmRamIdxT5, ParameterNames.RamIdxT5),
                RamIdxT1 = new FloatParam(prmRamIdxT1, ParameterNames.RamIdxT1),
                RamIdxT2 = new FloatParam(prmRamIdxT2, ParameterNames.RamIdxT2),
                RamIdxT3 = new FloatParam(prmRamIdxT3, ParameterNames.RamIdxT3),
                RamIdxT4 = new FloatParam(prmRamIdxT4, ParameterNames.RamIdxT4),
                HALPressIN1 = new FloatParam(prmHalPressIN1, ParameterNames.HALPress1),
                HALPressIN2 = new FloatParam(prmHALPressIN2, ParameterNames.HALPress2),
                HALTaho1 = new FloatParam(prmHALTaho1, ParameterNames.HFB1),
                HALTaho2 = new FloatParam(prmHALTaho2, ParameterNames.HFB2),
                RamIdxRh3Corrected = new UIntParam(prmRamIdxRh3Corrected, ParameterNames.RamIdxRh3Corrected),
                VOC = new UIntParam(prmVOC, ParameterNames.VOCB),
                HACCO2Val = new UIntParam(prmHACCO2Val, ParameterNames.ACCO2Val),
                PreheaterDutyCycle = new UIntParam(prmPreheaterDutyCycle, ParameterNames.HBPDC)
            };
            return item;
        }

        /// <summary>
        /// Same field mapping as the ushort overload above, but each value arrives as RawData and
        /// goes straight into the UIntParam or FloatParam constructor; BypassActualState stays
        /// unset here too.
        /// </summary>
        public HistoryLogEntry ParseEntry(int timeStamp, RawData prmHALBypF, RawData prmHALBypR, RawData prmHALDI1, RawData prmHALDI2, RawData prmRamIdxT5, RawData prmRamIdxT1, RawData prmRamIdxT2, RawData prmRamIdxT3, RawData prmRamIdxT4, RawData prmHALPressIN1, RawData prmHALPressIN2, RawData prmHALTaho1, RawData prmHALTaho2, RawData prmRamIdxRh3Corrected, RawData prmVOC, RawData prmHACCO2Val, RawData prmPreheaterDutyCycle)
        {
            var item = new HistoryLogEntry(DateTimeConverter.UnixTimeStampToDateTime(timeStamp))
            {
                HALByp_F = new UIntParam(prmHALBypF, ParameterNames.HBFB),
                HALByp_R = new UIntParam(prmHALBypR, ParameterNames.HBRB),
                HALDI1 = new UIntParam(prmHALDI1, ParameterNames.HDIB1),
                HALDI2 = new UIntParam(prmHALDI2, ParameterNames.HDIB2),
                RamIdxT5 = new FloatParam(prmRamIdxT5, ParameterNames.RamIdxT5),
                RamIdxT1 = new FloatParam(prmRamIdxT1, ParameterNames.RamIdxT1),
                RamIdxT2 = new FloatParam(prmRamIdxT2, ParameterNames.RamIdxT2),
                RamIdxT3 = new FloatParam(prmRamIdxT3, ParameterNames.RamIdxT3),
                RamIdxT4 = new FloatParam(prmRamIdxT4, ParameterNames.RamIdxT4),
                HALPressIN1 = new FloatParam(prmHALPressIN1, ParameterNames.HALPress1),
                HALPressIN2 = new FloatParam(prmHALPressIN2, ParameterNames.HALPress2),
                HALTaho1 = new FloatParam(prmHALTaho1, ParameterNames.HFB1),
                HALTaho2 = new FloatParam(prmHALTaho2, ParameterNames.HFB2),
                RamIdxRh3Corrected = new UIntParam(prmRamIdxRh3Corrected, ParameterNames.RamIdxRh3Corrected),
                VOC = new UIntParam(prmVOC, ParameterNames.VOCB),
                HACCO2Val = new UIntParam(prmHACCO2Val, ParameterNames.ACCO2Val),
                PreheaterDutyCycle = new UIntParam(prmPreheaterDutyCycle, ParameterNames.HBPDC)
            };
            return item;
        }

        /// <summary>
        /// Variant for callers that hold the RamIdxT and RamIdxRh3Corrected values as doubles;
        /// RamIdxRh3Corrected still goes into a UIntParam, the RamIdxT values into FloatParam.
        /// </summary>
        public HistoryLogEntry ParseEntry(int timeStamp, ushort prmHalBypF, ushort prmHalBypR, ushort prmHALDI1, ushort prmHALDI2, double prmRamIdxT5, double prmRamIdxT1, double prmRamIdxT2, double prmRamIdxT3, double prmRamIdxT4, ushort prmHalPressIN1, ushort prmHALPressIN2, ushort prmHALTaho1, ushort prmHALTaho2, double prmRamIdxRh3Corrected, ushort prmVOC, ushort prmHACCO2Val, ushort prmPreheaterDutyCycle)
        {
            var item = new HistoryLogEntry(DateTimeConverter.UnixTimeStampToDateTime(timeStamp))
            {
                HALByp_F = new UIntParam(prmHalBypF, ParameterNames.HBFB),
                HALByp_R = new UIntParam(prmHalBypR, ParameterNames.HBRB),
                HALDI1 = new UIntParam(prmHALDI1, ParameterNames.HDIB1),
                HALDI2 = new UIntParam(prmHALDI2, ParameterNames.HDIB2),
                RamIdxT5 = new FloatParam(prmRamIdxT5, ParameterNames.RamIdxT5),
                RamIdxT1 = new FloatParam(prmRamIdxT1, ParameterNames.RamIdxT1),
                RamIdxT2 = new FloatParam(prmRamIdxT2, ParameterNames.RamIdxT2),
                RamIdxT3 = new FloatParam(prmRamIdxT3, ParameterNames.RamIdxT3),
                RamIdxT4 = new FloatParam(prmRamIdxT4, ParameterNames.RamIdxT4),
                HALPressIN1 = new FloatParam(prmHalPressIN1, ParameterNames.HALPress1),
                HALPressIN2 = new FloatParam(prmHALPressIN2, ParameterNames.HALPress2),
                HALTaho1 = new FloatParam(prmHALTaho1, ParameterNames.HFB1),
                HALTaho2 = new FloatParam(prmHALTaho2, ParameterNames.HFB2),
                RamIdxRh3Corrected = new UIntParam(prmRamIdxRh3Corrected, ParameterNames.RamIdxRh3Corrected),
                VOC = new UIntParam(prmVOC, ParameterNames.VOCB),
                HACCO2Val = new UIntParam(prmHACCO2Val, ParameterNames.ACCO2Val),
                PreheaterDutyCycle = new UIntParam(prmPreheaterDutyCycle, ParameterNames.HBPDC)
            };
            return item;
        }

        /// <summary>
        /// The overload ParseData calls: slots 0 to 17 map in argument order onto the fields below,
        /// and the last argument feeds BypassActualState, which only this overload and the RawData
        /// one below set.
        /// </summary>
        public HistoryLogEntry ParseEntry(int timeStamp, ushort prmHalBypF, ushort prmHalBypR, ushort prmHALDI1, ushort prmHALDI2, ushort prmRamIdxT5, ushort prmRamIdxT1, ushort prmRamIdxT2, ushort prmRamIdxT3, ushort prmRamIdxT4, ushort prmHalPressIN1, ushort prmHALPressIN2, ushort prmHALTaho1, ushort prmHALTaho2, ushort prmRamIdxRh3Corrected, ushort prmVOC, ushort prmHACCO2Val, ushort prmPreheaterDutyCycle, ushort prmRamIdxBypassActualState)
        {
            var item = new HistoryLogEntry(DateTimeConverter.UnixTimeStampToDateTime(timeStamp))
            {
                HALByp_F = new UIntParam(prmHalBypF, ParameterNames.HBFB),
                HALByp_R = new UIntParam(prmHalBypR, ParameterNames.HBRB),
                BypassActualState = new UIntParam(prmRamIdxBypassActualState, ParameterNames.BypassActualState),
                HALDI1 = new UIntParam(prmHALDI1, ParameterNames.HDIB1),
                HALDI2 = new UIntParam(prmHALDI2, ParameterNames.HDIB2),
                RamIdxT5 = new FloatParam(prmRamIdxT5, ParameterNames.RamIdxT5),
                RamIdxT1 = new FloatParam(prmRamIdxT1, ParameterNames.RamIdxT1),
                RamIdxT2 = new FloatParam(prmRamIdxT2, ParameterNames.RamIdxT2),
                RamIdxT3 = new FloatParam(prmRamIdxT3, ParameterNames.RamIdxT3),
                RamIdxT4 = new FloatParam(prmRamIdxT4, ParameterNames.RamIdxT4),
                HALPressIN1 = new FloatParam(prmHalPressIN1, ParameterNames.HALPress1),
                HALPressIN2 = new FloatParam(prmHALPressIN2, ParameterNames.HALPress2),
                HALTaho1 = new FloatParam(prmHALTaho1, ParameterNames.HFB1),
                HALTaho2 = new FloatParam(prmHALTaho2, ParameterNames.HFB2),
                RamIdxRh3Corrected = new UIntParam(prmRamIdxRh3Corrected, ParameterNames.RamIdxRh3Corrected),
                VOC = new UIntParam(prmVOC, ParameterNames.VOCB),
                HACCO2Val = new UIntParam(prmHACCO2Val, ParameterNames.ACCO2Val),
                PreheaterDutyCycle = new UIntParam(prmPreheaterDutyCycle, ParameterNames.HBPDC)
            };
            return item;
        }

        /// <summary>
        /// RawData counterpart of the overload above, with the extra value feeding
        /// BypassActualState.
        /// </summary>
        public HistoryLogEntry ParseEntry(int timeStamp, RawData prmHALBypF, RawData prmHALBypR, RawData prmHALDI1, RawData prmHALDI2, RawData prmRamIdxT5, RawData prmRamIdxT1, RawData prmRamIdxT2, RawData prmRamIdxT3, RawData prmRamIdxT4, RawData prmHALPressIN1, RawData prmHALPressIN2, RawData prmHALTaho1, RawData prmHALTaho2, RawData prmRamIdxRh3Corrected, RawData prmVOC, RawData prmHACCO2Val, RawData prmPreheaterDutyCycle, RawData prmRamIdxBypassActualState)
        {
            var item = new HistoryLogEntry(DateTimeConverter.UnixTimeStampToDateTime(timeStamp))
            {
                HALByp_F = new UIntParam(prmHALBypF, ParameterNames.HBFB),
                HALByp_R = new UIntParam(prmHALBypR, ParameterNames.HBRB),
                BypassActualState = new UIntParam(prmRamIdxBypassActualState, ParameterNames.BypassActualState),
                HALDI1 = new UIntParam(prmHALDI1, ParameterNames.HDIB1),
                HALDI2 = new UIntParam(prmHALDI2, ParameterNames.HDIB2),
                RamIdxT5 = new FloatParam(prmRamIdxT5, ParameterNames.RamIdxT5),
                RamIdxT1 = new FloatParam(prmRamIdxT1, ParameterNames.RamIdxT1),
                RamIdxT2 = new FloatParam(prmRamIdxT2, ParameterNames.RamIdxT2),
                RamIdxT3 = new FloatParam(prmRamIdxT3, ParameterNames.RamIdxT3),
                RamIdxT4 = new FloatParam(prmRamIdxT4, ParameterNames.RamIdxT4),
                HALPressIN1 = new FloatParam(prmHALPressIN1, ParameterNames.HALPress1),
                HALPressIN2 = new FloatParam(prmHALPressIN2, ParameterNames.HALPress2),
                HALTaho1 = new FloatParam(prmHALTaho1, ParameterNames.HFB1),
                HALTaho2 = new FloatParam(prmHALTaho2, ParameterNames.HFB2),
                RamIdxRh3Corrected = new UIntParam(prmRamIdxRh3Corrected, ParameterNames.RamIdxRh3Corrected),
                VOC = new UIntParam(prmVOC, ParameterNames.VOCB),
                HACCO2Val = new UIntParam(prmHACCO2Val, ParameterNames.ACCO2Val),
                PreheaterDutyCycle = new UIntParam(prmPreheaterDutyCycle, ParameterNames.HBPDC)
            };
            return item;
        }

        /// <summary>
        /// Subtracts midnight 1 January 1970 taken as UTC and moved to local time, so a local
        /// wall-clock DateTime yields ordinary Unix seconds. The Kind of dateTime is not checked,
        /// and earlier dates give negative results.
        /// </summary>
        public static double DateTimeToUnixTimestamp(DateTime dateTime)
        {
            return (dateTime - new DateTime(1970, 1, 1).ToLocalTime()).TotalSeconds;
        }

        /// <summary>
        /// Reference time for the upper bound in ParseData. Left at default(DateTime), the bound is
        /// hugely negative and every record from 2015 on is skipped.
        /// </summary>
        public DateTime DateCurrent { get; set; }

        /// <summary>
        /// Returns null for a null buffer or when anything in the try block throws; otherwise only
        /// records that passed the time checks are in the result.
        /// </summary>
        public HistoryStorage ParseData(Word[] inputBuffer)
        {
            if (inputBuffer == null)
                return null;

            // Records stamped before 2015-01-01 local time are skipped.
            var minTimeStamp = DateTimeToUnixTimestamp(new DateTime(2015, 01, 01, 0, 0, 0));
            double maxTimeStamp = 0;

            int entriesCount = 0;
            int entryLen = 0;
            int entryFirstMask = 0;
            int entrySecondMask = 0;
            // Count of timestamp words at the start of each record; data words follow them.
            int entryBufferLen = 2;

            // Word 0 serves as both the first header mask and the data length per record, word 1
            // as the second mask. These reads sit outside the try block, so the buffer must hold
            // at least two words.
            entryFirstMask = inputBuffer[0].Value;
            entrySecondMask = inputBuffer[1].Value;
            entryLen = inputBuffer[0].Value;

            try
            {
                var logEntries = new List<HistoryLogEntry>();
                var logHeader = new HistoryLogHeader(entryFirstMask, entrySecondMask);
                // Each record is two timestamp words plus entryLen data words, after the two
                // header words; a trailing partial record is dropped. Example: 42 words with
                // entryLen 8 gives (42 - 2) / 10 = 4 records, starting at 2, 12, 22 and 32.
                entriesCount = (inputBuffer.Length - 2) / (entryLen + 2);

                for (int i = 0; i < entriesCount; i++)
                {

                    int entryStartIndex = (2 + (i * (entryLen + 2)));
                    if (entryStartIndex + entryLen > inputBuffer.Length)
                        break;

                    // The timestamp is stored low word first: low 0x5E00 and high 0x5A10 combine
                    // to 0x5A105E00. A high word of 0x8000 or more makes the int negative, so the
                    // record falls below the 2015 bound.
                    int Time1 = inputBuffer[entryStartIndex].Value;
                    int Time2 = inputBuffer[entryStartIndex + 1].Value << 16;
                    int date2 = Time2 | Time1;

                    // Records stamped 0xFFFFFFFF, read here as -1, are skipped as well.
                    if (date2 == unchecked((int)4294967295) || date2 < minTimeStamp)
                        continue;

                    // Upper bound is DateCurrent plus 7200 seconds; later-stamped records are
                    // skipped.
                    maxTimeStamp = DateTimeToUnixTimestamp(DateCurrent) + 2 * 60 * 60;

                    if (date2 > maxTimeStamp)
                        continue;

                    var j = entryStartIndex + entryBufferLen;
                    Word[] inputBuf = new Word[20];
                    // Bit k of HistoryMask says whether slot k is in the record: a set bit takes
                    // the next data word, a clear bit leaves zero. Example: mask 0b101 puts the
                    // first data word in slot 0, zero in slot 1 and the second word in slot 2.
                    // With as many set bits as entryLen, j stops exactly at the next record's
                    // start.
                    for (int k = 0; k < 18; k++)
                    {
                        if (((HistoryMask >> k) & 0x01) == 0x01)
                        {
                            inputBuf[k] = new Word((ushort)inputBuffer[j]);
                            j++;
                        }
                        else
                        {
                            inputBuf[k] = new Word(0);
                        }
                    }

                    // These 19 arguments pick the ushort overload that also sets
                    // BypassActualState, so slot 17 feeds that field; inputBuf slots 18 and 19 are
                    // not passed.
                    logEntries.Add(ParseEntry(date2, (ushort)inputBuf[0], (ushort)inputBuf[1],
                   (ushort)inputBuf[2], (ushort)inputBuf[3], (ushort)inputBuf[4], (ushort)inputBuf[5],
                   (ushort)inputBuf[6], (ushort)inputBuf[7], (ushort)inputBuf[8], (ushort)inputBuf[9], (ushort)inputBuf[10],
                   (ushort)inputBuf[11], (ushort)inputBuf[12], (ushort)inputBuf[13], (ushort)inputBuf[14], (ushort)inputBuf[15], (ushort)inputBuf[16], (ushort)inputBuf[17]));

                }

                var histStorage = new HistoryStorage(logHeader, logEntries);
                // MaxCount is the capacity computed from the buffer length, not the number of
                // entries kept.
                histStorage.MaxCount = entriesCount;
                return histStorage;
            }
            catch (Exception ex)
            {
                // Any exception in the try block, such as an index past the buffer end, is logged,
                // shown in a message box with its text appended, and turned into a null result.
                LogManager.GetCurrentClassLogger().Error("Hystory log parse error", ex);
                CustomMessageBox.Show(Resources.ErrorMessage_HystoryLogCanNotParse + ex.Message,
                           Resources.ErrorMessageDialogTitel, System.Windows.MessageBoxButton.OK);
                return null;
            }
        }

        /// <summary>
        /// Selects which of the 18 slots each record carries; bits above 17 are not read. At 0 no
        /// data words are read and each kept entry holds zeros.
        /// </summary>
        public uint HistoryMask { get; set; }
    }
}
