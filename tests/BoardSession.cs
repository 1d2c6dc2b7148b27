namespace Configurator.Tests
{
using System;
using System.Threading;
using System.Windows.Threading;
using ControllerBoard;
using Valbetra.Dornezo.Configurator.Models;
using Valbetra.Dornezo.Configurator.Utils;
using Valbetra.Dornezo.Rtdb;
using Valbetra.Dornezo.Rtdb.Models;
using Xunit;

  // A session over the board stand-in, joined as GeneralController joins it: the communicator
  // raises its events on a dispatcher, and every value it reads goes into the real-time database
  // that DataManager is built on.
  public class BoardSession : IDisposable
  {
    // One dispatcher thread for all tests: Mono's dispatcher does not start again after a shutdown.
    public static readonly Dispatcher Dispatcher = StartDispatcher();

    public readonly BoardStandIn Board = new BoardStandIn();
    public readonly RealTimeDataBase Rtdb = new RealTimeDataBase(new RtdbConstStorage());
    public readonly BoardCommunicator Communicator;
    public readonly DataManager DataManager;

    public BoardSession()
    {
      Communicator = new BoardCommunicator(Board, 1, Dispatcher);
      DataManager = new DataManager(Rtdb);
      DataManager.Init();
      Communicator.ParamsDataReaded += data => { foreach (var raw in data) Rtdb.SetNewData(raw); };
    }

    public void Dispose()
    {
      Communicator.EndWork();
    }

    static Dispatcher StartDispatcher()
    {
      Dispatcher dispatcher = null;
      var ready = new ManualResetEventSlim();
      new Thread(() => { dispatcher = Dispatcher.CurrentDispatcher; ready.Set(); Dispatcher.Run(); }) { IsBackground = true }.Start();
      ready.Wait();
      return dispatcher;
    }

    public void Set(ParameterNames name, RawData raw)
    {
      Board[(int)name * 2] = raw.Low;
      Board[(int)name * 2 + 1] = raw.High;
    }

    public uint Get(ParameterNames name)
    {
      return (uint)(Board[(int)name * 2] | Board[(int)name * 2 + 1] << 16);
    }

    public static void WaitFor(Func<bool> condition)
    {
      var end = DateTime.Now.AddSeconds(10);
      while (!condition() && DateTime.Now < end)
      {
        Thread.Sleep(20);
      }
      Assert.True(condition());
    }
  }
}
