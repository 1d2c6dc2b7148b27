namespace Configurator.Tests.Model
{
using System;
using System.Linq;
using System.Threading;
using System.Windows.Threading;
using ControllerBoard;
using Ektos.Communication.Core;
using Valbetra.Dornezo.Configurator.DeviceLogsManager;
using Valbetra.Dornezo.Configurator.Models;
using Valbetra.Dornezo.Configurator.Utils;
using Valbetra.Dornezo.Rtdb;
using Valbetra.Dornezo.Rtdb.Logs;
using Valbetra.Dornezo.Rtdb.Models;
using Xunit;

  public class BoardCommunicatorTests : IDisposable
  {
    /// <summary>
    /// Each test gets its own session, and so its own board, database and communicator. Dispose
    /// ends that communicator's work.
    /// </summary>
    readonly BoardSession _session = new BoardSession();
    readonly BoardStandIn _board;
    readonly BoardCommunicator _communicator;

    public BoardCommunicatorTests()
    {
      _board = _session.Board;
      _communicator = _session.Communicator;
    }

    public void Dispose()
    {
      _session.Dispose();
    }

    void SetParameter(ParameterNames name, RawData raw)
    {
      _session.Set(name, raw);
    }

    static void WaitFor(Func<bool> condition)
    {
      BoardSession.WaitFor(condition);
    }

    [Fact]
    public void PolledAndWrittenParametersReachTheDatabaseAndItsHandlers()
    {
      var dataManager = _session.DataManager;
      // T1 is stored as a float and FANStep1Setting as an unsigned value. The write of 40 must
      // replace the 0 set here.
      SetParameter(ParameterNames.RamIdxT1, 21.5f.ToRaw());
      SetParameter(ParameterNames.FANStep1Setting, 0u.ToRaw());

      _communicator.ParamsRead(new SubscribParameters(new[] { ParameterNames.RamIdxT1 }));
      _communicator.ParamsWrite(new ParameterRawData(ParameterNames.FANStep1Setting, 40u.ToRaw()));
      _communicator.DoWork();

      // Both values are expected in DataManager: 21.5 from the poll of RamIdxT1, and 40 from the
      // write, which reaches the handlers as well as the board.
      WaitFor(() => dataManager.T1.Value == 21.5f && dataManager.FANStep1Setting.Value == 40);
      // The board keeps each parameter in two 16-bit registers at twice its number, low word
      // first, so this register holds 40.
      Assert.Equal(40, _board[(int)ParameterNames.FANStep1Setting * 2]);
    }

    [Fact]
    public void FailedReadsArePublishedEmptyAndFailedWritesDoNotStopTheRest()
    {
      // The board holds FANStep2Setting only: the read of T1 gets an exception reply.
      SetParameter(ParameterNames.FANStep2Setting, 0u.ToRaw());
      // Keeps the published array. The test expects one entry per written item, in the order
      // written.
      ParameterRawData[] published = null;
      _communicator.ParamsDataReaded += data => published = data;

      _communicator.ParamsWrite(new ParameterRawData(ParameterNames.RamIdxT1, 1u.ToRaw()), new ParameterRawData(ParameterNames.FANStep2Setting, 7u.ToRaw()));
      _communicator.DoWork();

      WaitFor(() => published != null);
      // The failed RamIdxT1 item shows up as null, yet FANStep2Setting after it is still written
      // and published with 7.
      Assert.Null(published[0]);
      Assert.Equal(7u, published[1].Data.RawValue);
    }

    [Fact]
    public void WeekProgramIsWrittenToTheBoardAndReadBack()
    {
      // Every parameter whose name starts with TP is created on the board at 0, so the week
      // program's writes and reads find their registers.
      foreach (var name in Enum.GetNames(typeof(ParameterNames)).Where(n => n.StartsWith("TP")))
      {
        SetParameter((ParameterNames)Enum.Parse(typeof(ParameterNames), name), 0u.ToRaw());
      }
      var program = DayProgramCollection.CreateEmpty();
      // Two marked hours on different days, plus the unmarked Monday hour checked below, show that
      // days and hours keep their places through the write and the read back.
      program[DayOfWeek.Tuesday][Hours.H7] = WeekProgramHourState.FanStep3;
      program[DayOfWeek.Sunday][Hours.H23] = WeekProgramHourState.Demand2;
      DayProgramCollection read = null;
      _communicator.WeekProgramReaded += p => read = p;

      _communicator.WriteWeekProgram(program);
      _communicator.DoWork();

      WaitFor(() => read != null);
      Assert.Equal(WeekProgramHourState.FanStep3, read[DayOfWeek.Tuesday][Hours.H7]);
      Assert.Equal(WeekProgramHourState.Demand2, read[DayOfWeek.Sunday][Hours.H23]);
      Assert.Equal(WeekProgramHourState.None, read[DayOfWeek.Monday][Hours.H7]);
    }

    [Fact]
    public void AlarmAndCalibrationLogsAreReadThroughTheLogReaderAndParsed()
    {
      // Both logs lie in file 13 of the log area: the calibration log from register 8524 (a count
      // byte, then 9-byte entries), the alarm log from register 8780 (index and count, then
      // 5-byte entries: time stamp, id in the low bits, state in bit 4).
      var time = new DateTime(2024, 3, 1, 12, 0, 0);
      // Both alarm entries and the calibration entry carry this stamp, so their parsed times can
      // be compared with time.
      var stamp = (int)Valbetra.Dornezo.DateTimeConverter.ConvertToUnixTimestamp(time);
      // Alarm log: a 4-byte index of 2 and a 4-byte count of 2, then two 5-byte entries at bytes 8
      // and 13, making 18 bytes in all.
      var alarms = new byte[18];
      BitConverter.GetBytes(2).CopyTo(alarms, 0);
      BitConverter.GetBytes(2).CopyTo(alarms, 4);
      BitConverter.GetBytes(stamp).CopyTo(alarms, 8);
      // 0x13 has bit 4 set and 3 in its low bits. 0x03 below is id 3 with bit 4 clear, which gives
      // the asserted ids 3, 3 and acknowledges true, false.
      alarms[12] = 0x13;
      BitConverter.GetBytes(stamp + 3600).CopyTo(alarms, 13);
      alarms[17] = 0x03;
      // Calibration log: count byte 1, then one 9-byte entry made of a 4-byte stamp, inlet speed
      // 1450 and exhaust speed 1320 as 16-bit values, and one last byte.
      var calibration = new byte[10];
      calibration[0] = 1;
      BitConverter.GetBytes(stamp).CopyTo(calibration, 1);
      BitConverter.GetBytes((ushort)1450).CopyTo(calibration, 5);
      BitConverter.GetBytes((ushort)1320).CopyTo(calibration, 7);
      calibration[9] = 1;
      // File 13 holds 9999 registers. The bytes are copied at twice each register number because
      // every register holds two bytes, so register 8780 starts at byte 17560.
      var file = new ushort[9999];
      Buffer.BlockCopy(alarms, 0, file, 8780 * 2, alarms.Length);
      Buffer.BlockCopy(calibration, 0, file, 8524 * 2, calibration.Length);
      _board.LoadFile(13, file);
      IAlarmStorage alarmStorage = null;
      ICalibrationStorage calibrationStorage = null;
      _communicator.AlarmLogReaded += (s, e) => alarmStorage = e.Storage;
      _communicator.CalibrationLogReaded += (s, e) => calibrationStorage = e.Storage;

      // While the alarm log read is pending, a request for another log is rejected. The
      // calibration log is asked for again once the alarm log has arrived.
      Assert.Equal(LogReadRequestResult.Accepted, _communicator.LoadLog(LogKind.Alarm));
      Assert.Equal(LogReadRequestResult.Rejected, _communicator.LoadLog(LogKind.Calibration));
      _communicator.DoWork();
      WaitFor(() => alarmStorage != null);
      var accepted = false;
      // Repeats the request until one is accepted. accepted stays true once set, so WaitFor's
      // final check does not ask again and get Rejected.
      WaitFor(() => accepted = accepted || _communicator.LoadLog(LogKind.Calibration) == LogReadRequestResult.Accepted);
      WaitFor(() => calibrationStorage != null);

      var entries = alarmStorage.Entries.ToArray();
      Assert.Equal(new[] { (AlarmId)3, (AlarmId)3 }, entries.Select(e => e.Id).ToArray());
      Assert.Equal(new[] { true, false }, entries.Select(e => e.Acknowledge).ToArray());
      // Only the first entry's time is checked; the second lies an hour later.
      Assert.Equal(time, entries[0].TimeStamp);
      var calibrationEntry = calibrationStorage.Entries.Single();
      Assert.Equal(time, calibrationEntry.TimeStamp);
      Assert.Equal(1450, calibrationEntry.InletSpeed);
      Assert.Equal(1320, calibrationEntry.ExhaustSpeed);
    }

    // The board's file reads time out, as a serial transport's do when no reply comes.
    class FileReadsTimeOut : ITransport
    {
      readonly BoardStandIn _board;

      public FileReadsTimeOut(BoardStandIn board)
      {
        _board = board;
      }

      public bool IsConnected => true;

      public void Connect()
      {
      }

      public byte[] Send(byte[] request)
      {
        // Byte 1 of an RTU frame is the function code, after the slave address, and 0x14 is Read
        // File Record. Only log reads fail; every other request reaches the board.
        if (request[1] == 0x14)
        {
          throw new TimeoutException();
        }
        return _board.Send(request);
      }
    }

    [Fact]
    public void ALogReadThatTimesOutEndsWithoutALog()
    {
      // A separate communicator on the same board and dispatcher, ended at the close of the test
      // because the session's Dispose ends only its own.
      var communicator = new BoardCommunicator(new FileReadsTimeOut(_board), 1, BoardSession.Dispatcher);
      var raised = false;
      IAlarmStorage storage = null;
      communicator.AlarmLogReaded += (s, e) => { raised = true; storage = e.Storage; };

      communicator.LoadLog(LogKind.Alarm);
      communicator.DoWork();

      // The alarm event must still be raised, with no storage, so a listener learns that the read
      // has ended.
      WaitFor(() => raised);
      Assert.Null(storage);
      communicator.EndWork();
    }
  }
}
