namespace Configurator.Tests.Model
{
using System;
using System.Linq;
using System.Threading;
using System.Windows.Threading;
using ControllerBoard;
using Valbetra.Dornezo.Configurator.DeviceLogsManager;
using Valbetra.Dornezo.Configurator.Models;
using Valbetra.Dornezo.Configurator.Utils;
using Valbetra.Dornezo.Rtdb;
using Valbetra.Dornezo.Rtdb.Logs;
using Valbetra.Dornezo.Rtdb.Models;
using Xunit;

  // The communicator runs against the board stand-in and raises its events on a dispatcher, as
  // the program does with the main window's dispatcher.
  public class BoardCommunicatorTests : IDisposable
  {
    // One dispatcher thread for all tests: Mono's dispatcher does not start again after a shutdown.
    static readonly Dispatcher Dispatcher = StartDispatcher();

    readonly BoardStandIn _board = new BoardStandIn();
    readonly BoardCommunicator _communicator;

    public BoardCommunicatorTests()
    {
      _communicator = new BoardCommunicator(_board, 1, Dispatcher);
    }

    public void Dispose()
    {
      _communicator.EndWork();
    }

    static Dispatcher StartDispatcher()
    {
      Dispatcher dispatcher = null;
      var ready = new ManualResetEventSlim();
      new Thread(() => { dispatcher = Dispatcher.CurrentDispatcher; ready.Set(); Dispatcher.Run(); }) { IsBackground = true }.Start();
      ready.Wait();
      return dispatcher;
    }

    void SetParameter(ParameterNames name, RawData raw)
    {
      _board[(int)name * 2] = raw.Low;
      _board[(int)name * 2 + 1] = raw.High;
    }

    static void WaitFor(Func<bool> condition)
    {
      var end = DateTime.Now.AddSeconds(10);
      while (!condition() && DateTime.Now < end)
      {
        Thread.Sleep(20);
      }
      Assert.True(condition());
    }

    [Fact]
    public void PolledAndWrittenParametersReachTheDatabaseAndItsHandlers()
    {
      var rtdb = new RealTimeDataBase(new RtdbConstStorage());
      var dataManager = new DataManager(rtdb);
      dataManager.Init();
      SetParameter(ParameterNames.RamIdxT1, 21.5f.ToRaw());
      SetParameter(ParameterNames.FANStep1Setting, 0u.ToRaw());
      _communicator.ParamsDataReaded += data => { foreach (var raw in data) rtdb.SetNewData(raw); };

      _communicator.ParamsRead(new SubscribParameters(new[] { ParameterNames.RamIdxT1 }));
      _communicator.ParamsWrite(new ParameterRawData(ParameterNames.FANStep1Setting, 40u.ToRaw()));
      _communicator.DoWork();

      WaitFor(() => dataManager.T1.Value == 21.5f && dataManager.FANStep1Setting.Value == 40);
      Assert.Equal(40, _board[(int)ParameterNames.FANStep1Setting * 2]);
    }

    [Fact]
    public void FailedReadsArePublishedEmptyAndFailedWritesDoNotStopTheRest()
    {
      // The board holds FANStep2Setting only: the read of T1 gets an exception reply.
      SetParameter(ParameterNames.FANStep2Setting, 0u.ToRaw());
      ParameterRawData[] published = null;
      _communicator.ParamsDataReaded += data => published = data;

      _communicator.ParamsWrite(new ParameterRawData(ParameterNames.RamIdxT1, 1u.ToRaw()), new ParameterRawData(ParameterNames.FANStep2Setting, 7u.ToRaw()));
      _communicator.DoWork();

      WaitFor(() => published != null);
      Assert.Null(published[0]);
      Assert.Equal(7u, published[1].Data.RawValue);
    }

    [Fact]
    public void WeekProgramIsWrittenToTheBoardAndReadBack()
    {
      foreach (var name in Enum.GetNames(typeof(ParameterNames)).Where(n => n.StartsWith("TP")))
      {
        SetParameter((ParameterNames)Enum.Parse(typeof(ParameterNames), name), 0u.ToRaw());
      }
      var program = DayProgramCollection.CreateEmpty();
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
    public void AlarmLogIsReadThroughTheLogReaderAndParsed()
    {
      // The alarm log lies at byte 0x3EE00 of the log area: file 13, register 8780 on. Two
      // entries: index 2, count 2, then 5 bytes each (time stamp, id in the low bits, state bit 4).
      var time = new DateTime(2024, 3, 1, 12, 0, 0);
      var bytes = new byte[8 + 10];
      BitConverter.GetBytes(2).CopyTo(bytes, 0);
      BitConverter.GetBytes(2).CopyTo(bytes, 4);
      BitConverter.GetBytes((int)Valbetra.Dornezo.DateTimeConverter.ConvertToUnixTimestamp(time)).CopyTo(bytes, 8);
      bytes[12] = 0x13;
      BitConverter.GetBytes((int)Valbetra.Dornezo.DateTimeConverter.ConvertToUnixTimestamp(time.AddHours(1))).CopyTo(bytes, 13);
      bytes[17] = 0x03;
      var file = new ushort[9999];
      for (int i = 0; i < bytes.Length; i += 2)
      {
        file[8780 + i / 2] = BitConverter.ToUInt16(bytes, i);
      }
      _board.LoadFile(13, file);
      IAlarmStorage storage = null;
      _communicator.AlarmLogReaded += (s, e) => storage = e.Storage;

      Assert.Equal(LogReadRequestResult.Accepted, _communicator.LoadLog(LogKind.Alarm));
      Assert.Equal(LogReadRequestResult.Rejected, _communicator.LoadLog(LogKind.History));
      _communicator.DoWork();

      WaitFor(() => storage != null);
      var entries = storage.Entries.ToArray();
      Assert.Equal(new[] { (AlarmId)3, (AlarmId)3 }, entries.Select(e => e.Id).ToArray());
      Assert.Equal(new[] { true, false }, entries.Select(e => e.Acknowledge).ToArray());
      Assert.Equal(time, entries[0].TimeStamp);
    }
  }
}
