/*
 * Checks that a polled alarm bitmask and a last active alarm reach the alarms bar as a list and as
 * text. It also checks that the acknowledge command raises its request with the last active
 * alarm's id.
 */
namespace Configurator.Tests.ViewModels
{
using Valbetra.Dornezo.Configurator.Models;
using Valbetra.Dornezo.Configurator.ViewModels;
using Valbetra.Dornezo.Rtdb;
using Valbetra.Dornezo.Rtdb.Logs;
using Valbetra.Dornezo.Rtdb.Models;
using Xunit;

  public class AlarmsBarViewModelTests
  {
    [Fact]
    public void PolledAlarmsAreListedAndTheLastActiveOneIsAcknowledged()
    {
      var rtdb = new RealTimeDataBase(new RtdbConstStorage());
      var dataManager = new DataManager(rtdb);
      dataManager.Init();
      var bar = new AlarmsBarViewModel();
      bar.SetDepending(dataManager);
      uint acknowledged = 0;
      // Records the id the bar asks to acknowledge.
      bar.AcknowledjeLastActiveAlarmRequest += alarm => acknowledged = alarm;

      // Two flags are set at once; both must show in the list.
      rtdb.SetNewData(new ParameterRawData(ParameterNames.ParamsWrite_MonitoringAlarm, ((uint)(MonitoringAlarms.T1Error | MonitoringAlarms.ExtractFanError)).ToRaw()));
      rtdb.SetNewData(new ParameterRawData(ParameterNames.LastActiveAlarm, ((uint)AlarmId.E4).ToRaw()));
      bar.ActiveAcknowledjeCommand.Execute(null);

      Assert.Equal("E4,E1", string.Join(",", bar.ListCurrentAlarms));
      // Each alarm is followed by "; ", the last one too.
      Assert.Equal("E4; E1; ", bar.CurrentAlarms);
      Assert.Equal((uint)AlarmId.E4, acknowledged);
    }
  }
}
