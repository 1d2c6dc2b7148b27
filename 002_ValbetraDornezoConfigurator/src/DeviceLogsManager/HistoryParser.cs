/*
 * Turns a raw buffer of Modbus words read from the device into a HistoryStorage of timestamped
 * history entries. ParseData reads the record size and count from the first two words and walks
 * fixed-size records of two timestamp words plus data words. It drops records stamped before 2015
 * or more than two hours after DateCurrent, and expands each record's packed data words into 18
 * slots using HistoryMask. The slots go by position to a ParseEntry overload, which wraps each
 * value in a named UIntParam or FloatParam. Set DateCurrent and HistoryMask before calling
 * ParseData; a parse failure is logged, shown in a message box and returns null.
 */
using System;
using System.Collections.Generic;
using System.Windows;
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
        /// Reference time for rejecting future-dated records: ParseData skips any stamp more than
        /// 7200 seconds past it. Left at its default, the bound falls long before 2015, so every
        /// record is skipped and the storage comes back empty.
        /// </summary>
        public DateTime DateCurrent { get; set; }

        /// <summary>
        /// Bit j (0–17) tells whether a record's data holds the value for slot j; set bits are
        /// consumed in order from the packed data, and clear bits yield 0. With a mask of 0, every
        /// slot is 0.
        /// </summary>
        public uint HistoryMask { get; set; }

        /// <summary>
        /// Returns seconds since the Unix epoch, with the epoch shifted into the local time zone
        /// before subtracting, so the input is read as local wall-clock time.
        /// </summary>
        public static double DateTimeToUnixTimestamp(DateTime dateTime)
        {
            return (dateTime - new DateTime(1970, 1, 1).ToLocalTime()).TotalSeconds;
        }

        /// <summary>
        /// Parse data
        /// </summary>
        /// <param name="inputBuffer">Input modbus word buffer</param>
        /// <returns>Parsed data</returns>
        public HistoryStorage ParseData(Word[] inputBuffer)
        {
            // Number of record slots the buffer holds, kept for MaxCount; it counts skipped
            // records too, so it can exceed the number of entries returned.
            var fcount = 0;

            if (inputBuffer == null)
            {
                return null;
            }

            // Lower bound for valid stamps, in the same local-epoch seconds the raw stamps are
            // compared against.
            var startDate = DateTimeToUnixTimestamp(new DateTime(2015, 1, 1, 0, 0, 0));
            double currentTmr = 0;

            var entries = new List<HistoryLogEntry>();

            // Word 0 holds the number of data words per record and word 1 the record count, both
            // used unmasked; these reads come before the try, so a buffer shorter than two words
            // throws to the caller.
            var eepromHistoryEntrySize = inputBuffer[0].Value;
            var eepromHistoryEntryNuber = inputBuffer[1].Value;

            try
            {
                // The header keeps the device-reported values as they are; the loop below derives
                // its own record count from the buffer length instead.
                var header = new HistoryLogHeader((int)eepromHistoryEntrySize, (int)eepromHistoryEntryNuber);

                // Each record is two timestamp words followed by the data words. Example: size 10
                // and a 122-word buffer give 120 / 12 = 10 records starting at words 2, 14, 26 and
                // so on.
                var entryNuber = (inputBuffer.Length - 2) / (eepromHistoryEntrySize + 2);
                fcount = entryNuber;
                for (var i = 0; i < entryNuber; i++)
                {
                    var index = 2 + (i * (eepromHistoryEntrySize + 2));
                    if (index + eepromHistoryEntrySize > inputBuffer.Length) break;

                    // The stamp is stored low word first; the high word is shifted up 16 bits and
                    // ORed in, so low 0x5E00 and high 0x5A3B give 0x5A3B5E00. Stamps equal to -1
                    // or earlier than 2015-01-01 are skipped unparsed.
                    var timeLow = inputBuffer[index].Value;
                    var timeHigh = inputBuffer[index + 1].Value << 16;
                    var tmrTmp = timeHigh | timeLow;
                    if (tmrTmp == -1 || tmrTmp < startDate) continue;

                    // The upper bound is DateCurrent plus 7200 seconds (two hours); later stamps
                    // are skipped.
                    currentTmr = DateTimeToUnixTimestamp(DateCurrent) + 7200;
                    if (tmrTmp > currentTmr)
                    {
                        continue;
                    }

                    // Data words start right after the two timestamp words; key advances only for
                    // slots whose mask bit is set, so absent values take no space in the record.
                    var key = index + 2;
                    // Only slots 0–17 are filled and passed on, and the last two elements stay
                    // null. Example: HistoryMask 5 (bits 0 and 2) puts inputBuffer[key] in slot 0,
                    // inputBuffer[key + 1] in slot 2, and 0 in every other slot.
                    var words = new Word[20];
                    for (var j = 0; j < 18; j++)
                    {
                        if (((HistoryMask >> j) & 1) == 1)
                        {
                            words[j] = new Word(inputBuffer[key]);
                            key++;
                        }
                        else
                        {
                            words[j] = new Word(0);
                        }
                    }

                    // Slots map by position to an 18-value overload, so slot order must match its
                    // parameter order: slot 0 is HALByp_F and slot 17 is BypassActualState.
                    var entry = ParseEntry(tmrTmp, words[0],
                        words[1], words[2], words[3],
                        words[4], words[5], words[6],
                        words[7], words[8],
                        words[9], words[10],
                        words[11], words[12],
                        words[13],
                        words[14], words[15],
                        words[16], words[17]);
                    entries.Add(entry);
                }

                var result = new HistoryStorage(header, entries) { MaxCount = fcount };
                return result;
            }
            catch (Exception ex)
            {
                // Any exception in header creation or the loop, such as an index past the buffer
                // end, is logged and shown to the user, and the method returns null.
                LogManager.GetCurrentClassLogger().Error("Hystory log parse error", ex);
                CustomMessageBox.Show(Resources.ErrorMessage_HystoryLogCanNotParse + ex.Message, Resources.ErrorMessageDialogTitel, MessageBoxButton.OK);
                return null;
            }
        }

        /// <summary>
        /// Builds an entry from 17 values and leaves BypassActualState unset; the stamp goes
        /// through DateTimeConverter.UnixTimeStampToDateTime. The HALByp and HALDI values,
        /// RamIdxRh3Corrected, VOC, HACCO2Val and PreheaterDutyCycle become UIntParam; RamIdxT1–T5,
        /// HALPressIN1/2 and HALTaho1/2 become FloatParam, each tagged with its ParameterNames key.
        /// </summary>
        public HistoryLogEntry ParseEntry(int timeStamp, ushort prmHalBypF, ushort prmHalBypR, ushort prmHALDI1,
            ushort prmHALDI2, ushort prmRamIdxT5, ushort prmRamIdxT1, ushort prmRamIdxT2, ushort prmRamIdxT3,
            ushort prmRamIdxT4, ushort prmHalPressIN1, ushort prmHALPressIN2, ushort prmHALTaho1, ushort prmHALTaho2,
            ushort prmRamIdxRh3Corrected, ushort prmVOC, ushort prmHACCO2Val, ushort prmPreheaterDutyCycle)
        {
            var entry = new HistoryLogEntry(DateTimeConverter.UnixTimeStampToDateTime(timeStamp))
            {
                HALByp_F = new UIntParam(prmHalBypF, ParameterNames.HALByp_F),
                HALByp_R = new UIntParam(prmHalBypR, ParameterNames.HALByp_R),
                HALDI1 = new UIntParam(prmHALDI1, ParameterNames.HALDI1),
                HALDI2 = new UIntParam(prmHALDI2, ParameterNames.HALDI2),
                RamIdxT5 = new FloatParam(prmRamIdxT5, ParameterNames.RamIdxT5),
                RamIdxT1 = new FloatParam(prmRamIdxT1, ParameterNames.RamIdxT1),
                RamIdxT2 = new FloatParam(prmRamIdxT2, ParameterNames.RamIdxT2),
                RamIdxT3 = new FloatParam(prmRamIdxT3, ParameterNames.RamIdxT3),
                RamIdxT4 = new FloatParam(prmRamIdxT4, ParameterNames.RamIdxT4),
                HALPressIN1 = new FloatParam(prmHalPressIN1, ParameterNames.HALPressIN1),
                HALPressIN2 = new FloatParam(prmHALPressIN2, ParameterNames.HALPressIN2),
                HALTaho1 = new FloatParam(prmHALTaho1, ParameterNames.HALTaho1),
                HALTaho2 = new FloatParam(prmHALTaho2, ParameterNames.HALTaho2),
                RamIdxRh3Corrected = new UIntParam(prmRamIdxRh3Corrected, ParameterNames.RamIdxRh3Corrected),
                VOC = new UIntParam(prmVOC, ParameterNames.VOC),
                HACCO2Val = new UIntParam(prmHACCO2Val, ParameterNames.HACCO2Val),
                PreheaterDutyCycle = new UIntParam(prmPreheaterDutyCycle, ParameterNames.PreheaterDutyCycle)
            };
            return entry;
        }



        /// <summary>
        /// Same 17-value mapping as the ushort overload, but taking RawData values;
        /// BypassActualState stays unset.
        /// </summary>
        public HistoryLogEntry ParseEntry(int timeStamp, RawData prmHALBypF, RawData prmHALBypR, RawData prmHALDI1,
            RawData prmHALDI2, RawData prmRamIdxT5, RawData prmRamIdxT1, RawData prmRamIdxT2, RawData prmRamIdxT3,
            RawData prmRamIdxT4, RawData prmHALPressIN1, RawData prmHALPressIN2, RawData prmHALTaho1, RawData prmHALTaho2,
            RawData prmRamIdxRh3Corrected, RawData prmVOC, RawData prmHACCO2Val, RawData prmPreheaterDutyCycle)
        {
            var entry = new HistoryLogEntry(DateTimeConverter.UnixTimeStampToDateTime(timeStamp))
            {
                HALByp_F = new UIntParam(prmHALBypF, ParameterNames.HALByp_F),
                HALByp_R = new UIntParam(prmHALBypR, ParameterNames.HALByp_R),
                HALDI1 = new UIntParam(prmHALDI1, ParameterNames.HALDI1),
                HALDI2 = new UIntParam(prmHALDI2, ParameterNames.HALDI2),
                RamIdxT5 = new FloatParam(prmRamIdxT5, ParameterNames.RamIdxT5),
                RamIdxT1 = new FloatParam(prmRamIdxT1, ParameterNames.RamIdxT1),
                RamIdxT2 = new FloatParam(prmRamIdxT2, ParameterNames.RamIdxT2),
                RamIdxT3 = new FloatParam(prmRamIdxT3, ParameterNames.RamIdxT3),
                RamIdxT4 = new FloatParam(prmRamIdxT4, ParameterNames.RamIdxT4),
                HALPressIN1 = new FloatParam(prmHALPressIN1, ParameterNames.HALPressIN1),
                HALPressIN2 = new FloatParam(prmHALPressIN2, ParameterNames.HALPressIN2),
                HALTaho1 = new FloatParam(prmHALTaho1, ParameterNames.HALTaho1),
                HALTaho2 = new FloatParam(prmHALTaho2, ParameterNames.HALTaho2),
                RamIdxRh3Corrected = new UIntParam(prmRamIdxRh3Corrected, ParameterNames.RamIdxRh3Corrected),
                VOC = new UIntParam(prmVOC, ParameterNames.VOC),
                HACCO2Val = new UIntParam(prmHACCO2Val, ParameterNames.HACCO2Val),
                PreheaterDutyCycle = new UIntParam(prmPreheaterDutyCycle, ParameterNames.PreheaterDutyCycle),
            };
            return entry;
        }

        /// <summary>
        /// A 17-value variant that takes the temperatures and RamIdxRh3Corrected as double; the
        /// field mapping matches the other overloads, and BypassActualState stays unset.
        /// </summary>
        public HistoryLogEntry ParseEntry(int timeStamp, ushort prmHalBypF, ushort prmHalBypR, ushort prmHALDI1,
            ushort prmHALDI2, double prmRamIdxT5, double prmRamIdxT1, double prmRamIdxT2, double prmRamIdxT3,
            double prmRamIdxT4, ushort prmHalPressIN1, ushort prmHALPressIN2, ushort prmHALTaho1, ushort prmHALTaho2,
            double prmRamIdxRh3Corrected, ushort prmVOC, ushort prmHACCO2Val, ushort prmPreheaterDutyCycle)
        {
            var entry = new HistoryLogEntry(DateTimeConverter.UnixTimeStampToDateTime(timeStamp))
            {
                HALByp_F = new UIntParam(prmHalBypF, ParameterNames.HALByp_F),
                HALByp_R = new UIntParam(prmHalBypR, ParameterNames.HALByp_R),
                HALDI1 = new UIntParam(prmHALDI1, ParameterNames.HALDI1),
                HALDI2 = new UIntParam(prmHALDI2, ParameterNames.HALDI2),
                RamIdxT5 = new FloatParam(prmRamIdxT5, ParameterNames.RamIdxT5),
                RamIdxT1 = new FloatParam(prmRamIdxT1, ParameterNames.RamIdxT1),
                RamIdxT2 = new FloatParam(prmRamIdxT2, ParameterNames.RamIdxT2),
                RamIdxT3 = new FloatParam(prmRamIdxT3, ParameterNames.RamIdxT3),
                RamIdxT4 = new FloatParam(prmRamIdxT4, ParameterNames.RamIdxT4),
                HALPressIN1 = new FloatParam(prmHalPressIN1, ParameterNames.HALPressIN1),
                HALPressIN2 = new FloatParam(prmHALPressIN2, ParameterNames.HALPressIN2),
                HALTaho1 = new FloatParam(prmHALTaho1, ParameterNames.HALTaho1),
                HALTaho2 = new FloatParam(prmHALTaho2, ParameterNames.HALTaho2),
                RamIdxRh3Corrected = new UIntParam(prmRamIdxRh3Corrected, ParameterNames.RamIdxRh3Corrected),
                VOC = new UIntParam(prmVOC, ParameterNames.VOC),
                HACCO2Val = new UIntParam(prmHACCO2Val, ParameterNames.HACCO2Val),
                PreheaterDutyCycle = new UIntParam(prmPreheaterDutyCycle, ParameterNames.PreheaterDutyCycle),
            };
            return entry;
        }

        /// <summary>
        /// An 18-value variant that also fills BypassActualState from the last parameter;
        /// ParseData's 18-slot call has the shape of this overload and its RawData twin.
        /// </summary>
        public HistoryLogEntry ParseEntry(int timeStamp, ushort prmHalBypF, ushort prmHalBypR, ushort prmHALDI1,
            ushort prmHALDI2, ushort prmRamIdxT5, ushort prmRamIdxT1, ushort prmRamIdxT2, ushort prmRamIdxT3,
            ushort prmRamIdxT4, ushort prmHalPressIN1, ushort prmHALPressIN2, ushort prmHALTaho1, ushort prmHALTaho2,
            ushort prmRamIdxRh3Corrected, ushort prmVOC, ushort prmHACCO2Val, ushort prmPreheaterDutyCycle, ushort prmRamIdxBypassActualState)
        {
            var entry = new HistoryLogEntry(DateTimeConverter.UnixTimeStampToDateTime(timeStamp))
            {
                HALByp_F = new UIntParam(prmHalBypF, ParameterNames.HALByp_F),
                HALByp_R = new UIntParam(prmHalBypR, ParameterNames.HALByp_R),
                BypassActualState = new UIntParam(prmRamIdxBypassActualState, ParameterNames.BypassActualState),
                HALDI1 = new UIntParam(prmHALDI1, ParameterNames.HALDI1),
                HALDI2 = new UIntParam(prmHALDI2, ParameterNames.HALDI2),
                RamIdxT5 = new FloatParam(prmRamIdxT5, ParameterNames.RamIdxT5),
                RamIdxT1 = new FloatParam(prmRamIdxT1, ParameterNames.RamIdxT1),
                RamIdxT2 = new FloatParam(prmRamIdxT2, ParameterNames.RamIdxT2),
                RamIdxT3 = new FloatParam(prmRamIdxT3, ParameterNames.RamIdxT3),
                RamIdxT4 = new FloatParam(prmRamIdxT4, ParameterNames.RamIdxT4),
                HALPressIN1 = new FloatParam(prmHalPressIN1, ParameterNames.HALPressIN1),
                HALPressIN2 = new FloatParam(prmHALPressIN2, ParameterNames.HALPressIN2),
                HALTaho1 = new FloatParam(prmHALTaho1, ParameterNames.HALTaho1),
                HALTaho2 = new FloatParam(prmHALTaho2, ParameterNames.HALTaho2),
                RamIdxRh3Corrected = new UIntParam(prmRamIdxRh3Corrected, ParameterNames.RamIdxRh3Corrected),
                VOC = new UIntParam(prmVOC, ParameterNames.VOC),
                HACCO2Val = new UIntParam(prmHACCO2Val, ParameterNames.HACCO2Val),
                PreheaterDutyCycle = new UIntParam(prmPreheaterDutyCycle, ParameterNames.PreheaterDutyCycle),
            };
            return entry;
        }

        /// <summary>
        /// RawData twin of the 18-value overload, with the same mapping, including
        /// BypassActualState.
        /// </summary>
        public HistoryLogEntry ParseEntry(int timeStamp, RawData prmHALBypF, RawData prmHALBypR, RawData prmHALDI1,
            RawData prmHALDI2, RawData prmRamIdxT5, RawData prmRamIdxT1, RawData prmRamIdxT2, RawData prmRamIdxT3,
            RawData prmRamIdxT4, RawData prmHALPressIN1, RawData prmHALPressIN2, RawData prmHALTaho1, RawData prmHALTaho2,
            RawData prmRamIdxRh3Corrected, RawData prmVOC, RawData prmHACCO2Val, RawData prmPreheaterDutyCycle, RawData prmRamIdxBypassActualState)
        {
            var entry = new HistoryLogEntry(DateTimeConverter.UnixTimeStampToDateTime(timeStamp))
            {
                HALByp_F = new UIntParam(prmHALBypF, ParameterNames.HALByp_F),
                HALByp_R = new UIntParam(prmHALBypR, ParameterNames.HALByp_R),
                BypassActualState = new UIntParam(prmRamIdxBypassActualState, ParameterNames.BypassActualState),
                HALDI1 = new UIntParam(prmHALDI1, ParameterNames.HALDI1),
                HALDI2 = new UIntParam(prmHALDI2, ParameterNames.HALDI2),
                RamIdxT5 = new FloatParam(prmRamIdxT5, ParameterNames.RamIdxT5),
                RamIdxT1 = new FloatParam(prmRamIdxT1, ParameterNames.RamIdxT1),
                RamIdxT2 = new FloatParam(prmRamIdxT2, ParameterNames.RamIdxT2),
                RamIdxT3 = new FloatParam(prmRamIdxT3, ParameterNames.RamIdxT3),
                RamIdxT4 = new FloatParam(prmRamIdxT4, ParameterNames.RamIdxT4),
                HALPressIN1 = new FloatParam(prmHALPressIN1, ParameterNames.HALPressIN1),
                HALPressIN2 = new FloatParam(prmHALPressIN2, ParameterNames.HALPressIN2),
                HALTaho1 = new FloatParam(prmHALTaho1, ParameterNames.HALTaho1),
                HALTaho2 = new FloatParam(prmHALTaho2, ParameterNames.HALTaho2),
                RamIdxRh3Corrected = new UIntParam(prmRamIdxRh3Corrected, ParameterNames.RamIdxRh3Corrected),
                VOC = new UIntParam(prmVOC, ParameterNames.VOC),
                HACCO2Val = new UIntParam(prmHACCO2Val, ParameterNames.HACCO2Val),
                PreheaterDutyCycle = new UIntParam(prmPreheaterDutyCycle, ParameterNames.PreheaterDutyCycle),
            };
            return entry;
        }
    }
}
