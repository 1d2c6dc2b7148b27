/*
 * Decodes a Modbus word buffer holding the FPC test log into an FPCTestStorage. ParseData reads
 * the entry size and count from the low bytes of the first two words and takes four words from
 * each fixed-size entry. It skips stamps of -1 or before 2015 and hands each remaining entry to
 * ParseEntry, which unpacks four 2-bit FPC results.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Valbetra.Dornezo.Configurator.Properties;
using Valbetra.Dornezo.Configurator.ViewModels;
using Valbetra.Dornezo.Core;
using Valbetra.Dornezo.Rtdb.Logs;
using Ektos.Communication.Modbus.DataTypes;
using NLog;

namespace Valbetra.Dornezo.Configurator.DeviceLogsManager
{
    public class FPCTestParser
    {
        /// <summary>
        /// Parse data
        /// </summary>
        /// <param name="inputBuffer">Input modbus word buffer</param>
        /// <returns>Parsed data</returns>
        public FPCTestStorage ParseData(Word[] inputBuffer)
        {
            if (inputBuffer == null)
            {
                return null;
            }

            var startDate = DateTimeToUnixTimestamp(new DateTime(2015, 1, 1, 0, 0, 0));
            var entries = new List<FPCTestLogEntry>();

            // The low byte of word 0 is the entry size in bytes, halved below to get words; both
            // reads come before the try, so a buffer shorter than two words throws to the caller.
            var epromFpcTestEntrySize = inputBuffer[0].Value & 0xFF;
            var epromFpcTestEntryNuber = inputBuffer[1].Value & 0xFF;
            try
            {
                // Example: size 8 gives 4 words per entry, so a 42-word buffer holds 10 entries at
                // words 2, 6, 10 and so on. A size below 2 makes the divisor zero; the exception
                // is caught and reported, and the method returns null.
                var entryNuber = (inputBuffer.Length - 2) / (epromFpcTestEntrySize / 2);
                for (var i = 0; i < entryNuber; i++)
                {
                    var index = 2 + (i * (epromFpcTestEntrySize / 2));
                    if (index + 4 > inputBuffer.Length) break;

                    // Only the first four words of an entry are read: the stamp's low word, its
                    // high word, then two result words.
                    var timeLow = inputBuffer[index + 0].Value;
                    var timeHigh = inputBuffer[index + 1].Value;
                    var tmrTmp = (timeHigh << 16) | timeLow;
                    var fpcResult1 = inputBuffer[index + 2].Value;
                    var fpcResult2 = inputBuffer[index + 3].Value;
                    if (tmrTmp == -1 || tmrTmp < startDate) continue;
                    entries.Add(ParseEntry(tmrTmp, fpcResult1, fpcResult2));
                }
                var header = new FPCTestLogHeader((int)epromFpcTestEntrySize, (int)epromFpcTestEntryNuber);
                var result = new FPCTestStorage(header, entries);
                return result;
            }
            catch (Exception ex)
            {
                LogManager.GetCurrentClassLogger().Error("FPC test log parse error", ex);
                CustomMessageBox.Show(Resources.ErrorMessage_HystoryLogCanNotParse + ex.Message, Resources.ErrorMessageDialogTitel, MessageBoxButton.OK);
            }
            return null;
        }

        public FPCTestLogEntry ParseEntry(int timeStamp, uint valuel, uint valueh)
        {
            // Each FPC value comes from a bit pair (bits 0–1 or 8–9): both bits set gives 1, only
            // the lower bit gives 2, and anything else gives 0. Example: valuel 0x0103 gives FPC1
            // = 1 and FPC2 = 2.
            var entry = new FPCTestLogEntry(DateTimeConverter.UnixTimeStampToDateTime(timeStamp))
            {
                FPC1 = (byte) (((valuel & 3u) == 3u) ? 1: ((valuel & 1u) == 1u) ? 2: 0),
                FPC2 = (byte)(((valuel & 768u) == 768u) ? 1 : ((valuel & 256u) == 256u) ? 2 : 0),
                FPC3 = (byte)(((valueh & 3u) == 3u) ? 1 : ((valueh & 1u) == 1u) ? 2 : 0),
                FPC4 = (byte)(((valueh & 768u) == 768u) ? 1 : ((valueh & 256u) == 256u) ? 2 : 0),

            };
            return entry;
        }

        public static double DateTimeToUnixTimestamp(DateTime dateTime)
        {
            return (dateTime - new DateTime(1970, 1, 1).ToLocalTime()).TotalSeconds;
        }
    }
}
