/*
 * Checks how ActionDistributor routes notifications. Observers hand it their informed objects, and
 * a Notify of one event type reaches only the objects of that type, in the order their observers
 * were registered. Some sent names reach listeners of other, joined names.
 */
namespace Configurator.Tests.Core
{
using System.Collections.Generic;
using System.Linq;
using Valbetra.Dornezo.Core;
using Xunit;

  public class ActionDistributorTests
  {
    /// <summary>
    /// Minimal IObserver whose informed objects each test sets. When left null, as in the second
    /// registration, Notify is expected to pass the observer by without failing.
    /// </summary>
    class Observer : IObserver
    {
      public IEnumerable<IInformedObject> InformedObjects { get; set; }
    }

    [Fact]
    public void NotifyReachesEachInformedObjectOfItsTypeInRegistrationOrder()
    {
      var heard = new List<string>();
      var first = new InformedObject(ApplicationEventTypes.LoadProgressChanged);
      var second = new InformedObject(ApplicationEventTypes.LoadProgressChanged);
      var other = new InformedObject(ApplicationEventTypes.SessionStarted);
      // Each handler records its own name and the progress it got, so the assertion checks both
      // who heard and what arrived.
      first.Informed += (s, e) => heard.Add("first " + ((LoadProgressChangedEventArgs)e).Progress);
      second.Informed += (s, e) => heard.Add("second " + ((LoadProgressChangedEventArgs)e).Progress);
      other.Informed += (s, e) => heard.Add("other");
      var distributor = new ActionDistributor();
      // first and other share one observer, and other's SessionStarted type must stay silent for a
      // LoadProgressChanged notify.
      distributor.RegisterObserver(new Observer { InformedObjects = new IInformedObject[] { first, other } });
      distributor.RegisterObserver(new Observer());
      distributor.RegisterObserver(new Observer { InformedObjects = new IInformedObject[] { second } });

      distributor.Notify(ApplicationEventTypes.LoadProgressChanged, new LoadProgressChangedEventArgs(40));

      // first's observer was registered before second's, and the empty observer between them adds
      // nothing.
      Assert.Equal(new[] { "first 40", "second 40" }, heard);
    }

    [Fact]
    public void SentNamesReachListenersOfTheirJoinedNames()
    {
      // GeneralController sends LoadStart/LoadStop; the view models listen for their own names.
      var heard = new List<ApplicationEventTypes>();
      // One informed object per listened name, each recording its own type, so heard shows which
      // listeners fired and in what order.
      var observer = new Observer
      {
        InformedObjects = new[] { ApplicationEventTypes.LoadStarted, ApplicationEventTypes.LogReadingFinished, ApplicationEventTypes.IncorrectSerailNumber }
          .Select(type =>
          {
            var informed = new InformedObject(type);
            informed.Informed += (s, e) => heard.Add(type);
            return (IInformedObject)informed;
          }).ToList()
      };
      var distributor = new ActionDistributor();
      distributor.RegisterObserver(observer);

      distributor.Notify(ApplicationEventTypes.LoadStart, new LoadStartedEventArgs(TargetLoadTypes.AlarmsLog));
      distributor.Notify(ApplicationEventTypes.LoadStop, new InformedEventArgs());
      // Together the three sends must reach the three listeners once each, in the asserted order.
      distributor.Notify(ApplicationEventTypes.FirmwareImportCompleted, new InformedEventArgs());

      Assert.Equal(new[] { ApplicationEventTypes.LoadStarted, ApplicationEventTypes.LogReadingFinished, ApplicationEventTypes.IncorrectSerailNumber }, heard.ToArray());
    }
  }
}
