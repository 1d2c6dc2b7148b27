/*
 * Builds and exposes the list of test parts shown on the test tab and keeps track of the selected
 * part. At construction, Bypass and Preheater are removed when the customer settings exclude them.
 * The first remaining part is then selected. Once SetDepending is called, a firmware value below
 * 583 removes the fire damper part once. Two InformedObjects refresh command availability when the
 * application finishes initializing and when local RTDB reading starts. UpdateList rebuilds the
 * list from the current customer settings.
 */
namespace Valbetra.Dornezo.Configurator.ViewModels
{
  using System;
  using System.Collections.Generic;
  using System.Collections.ObjectModel;
  using System.Windows.Input;
  using Core;
  using Valbetra.Dornezo.Configurator.Models;
  using Unity;
  using Policy;
  using Rtdb;

  public class TestViewModel : CitizenViewModel, ITestViewModel
  {
    private readonly ISystemSettings systemSettings;

    /// <summary>
    /// Ensures the fire damper part is removed only once, even if the firmware value changes
    /// repeatedly.
    /// </summary>
    private bool wasRemove = false;
    /// <summary>
    /// Инициализирует новый экземпляр класса <see cref="TestViewModel"/>
    /// </summary>
    /// <param name="bivm"> ViM окна "Информация о контроллере"</param>
    public TestViewModel(IBoardInfoViewModal bivm) :
      base(CitizenId.TabTests)
    {
      systemSettings = InstanceManager.Container.Resolve<ISystemSettings>();
      BoardInfoViewModal = bivm;

      Bypass = new BypassTestViewModel();
      Preheater = new PreheatTestViewModel();
      FireDamper = new FireDamperTestViewModel();

      // Order decides which part is selected first: Bypass, then Preheater, then FireDamper. At
      // construction FireDamper is always kept.
      this.testParts = new ObservableCollection<TestPartViewModel> { Bypass, Preheater, FireDamper};

      if (!systemSettings.CustomerSettings.IsBypassInclude)
      {
        this.testParts.Remove(Bypass);
      }

      if (!systemSettings.CustomerSettings.IsPreheaterInclude)
      {
        this.testParts.Remove(Preheater);
      }

      // If every part is removed, CurrentTestPart stays null and PartChanged is not raised.
      if (testParts.Count > 0)
      {
        CurrentTestPart = testParts[0];
      }

      // Both events only make WPF re-query command CanExecute states.
      InformedObject infoBoardLoaded = new InformedObject(ApplicationEventTypes.ApplicationInitialized);
      infoBoardLoaded.Informed += OnLoadFinished;

      InformedObject infoRtdbReadingStart = new InformedObject(ApplicationEventTypes.RtdbReadingLocal);
      infoRtdbReadingStart.Informed += this.OnLoadStarted;
      InformedObjects = new InformedObject[] { infoBoardLoaded, infoRtdbReadingStart };
    }

    public bool IsOldVersion { get; set; }
    
    /// <summary>
    /// The removal changes the existing ObservableCollection. Raising TestParts also covers
    /// bindings that only watch the property.
    /// </summary>
    void AttachHandlers(UIntRtdbDataHandler FirmwareVer)
    {
      FirmwareVer.Changed += () =>
      {
        IsOldVersion = FirmwareVer.Value < 583;

        if (IsOldVersion && !wasRemove)
        {
          this.testParts.Remove(FireDamper);
          wasRemove = true;
          RaisePropertyChanged(nameof(TestParts));
        }

        RaisePropertyChanged(nameof(IsOldVersion));
      };
    }

    public void SetDepending(DataManager dataManager)
    {
      AttachHandlers(dataManager.FirmwareVer);
    }
    /// <summary>
    /// Событие осуществляет обновление ViewModel
    /// </summary>
    /// <param name="sender"> Отправитель </param>
    /// <param name="args"> Аргумены </param>
    private void OnLoadFinished(Object sender, InformedEventArgs args)
    {
      CommandManager.InvalidateRequerySuggested();
    }

    private void OnLoadStarted(Object sender, InformedEventArgs args)
    {
      CommandManager.InvalidateRequerySuggested();
    }

    /// <summary>
    /// ViewModel информации о плате
    /// </summary>
    public IBoardInfoViewModal BoardInfoViewModal { get; }

    public BypassTestViewModel Bypass { get; }

    public PreheatTestViewModel Preheater { get; }

    public FireDamperTestViewModel FireDamper { get; }

    private ObservableCollection<TestPartViewModel> testParts;

    /// <summary>
    /// The rebuilt list holds only Bypass and Preheater, so FireDamper is absent after this call
    /// whatever the firmware version. The new collection replaces the old one, which is why
    /// TestParts must be raised. If the list ends up empty, CurrentTestPart keeps its previous
    /// value.
    /// </summary>
    public void UpdateList()
    {
      var testParts = new ObservableCollection<TestPartViewModel> { this.Bypass, this.Preheater};

      if (!systemSettings.CustomerSettings.IsBypassInclude)
      {
        testParts.Remove(Bypass);
      }

      if (!systemSettings.CustomerSettings.IsPreheaterInclude)
      {
        testParts.Remove(Preheater);
      }
      
      this.testParts = testParts;
      RaisePropertyChanged(nameof(TestParts));

      if (testParts.Count > 0)
      {
        CurrentTestPart = testParts[0];
      }
    }

    /// <summary>
    /// Коллекция частей страници тестирования
    /// </summary>
    public IEnumerable<TestPartViewModel> TestParts
    {
      get { return this.testParts; }
    }
    
    private TestPartViewModel currentTestPart;

    /// <summary>
    /// Each assignment, even of the same part, first notifies PartChanged subscribers, then raises
    /// PropertyChanged, then triggers a command re-query.
    /// </summary>
    public TestPartViewModel CurrentTestPart
    {
      get => currentTestPart;
      set
      {
        currentTestPart = value;
        OnPartChanged(currentTestPart);
        RaisePropertyChanged(nameof(CurrentTestPart));
        CommandManager.InvalidateRequerySuggested();
      }
    }

    /// <summary>
    /// Возникает при смене текущей части тестирования.
    /// </summary>
    public event Action<TestPartViewModel> PartChanged;

    private void OnPartChanged(TestPartViewModel partVM)
    {
      PartChanged?.Invoke(partVM);
    }

    /// <summary>
    /// Возникает при запросе загрузки данных.
    /// </summary>
    public event Action<IEnumerable<ParameterNames>> LoadRequest;

    /// <summary>
    /// Copies the handler to a local first, so that a subscriber removed between the check and the
    /// call cannot cause a null invocation.
    /// </summary>
    private void RaiseLoadRequest(IEnumerable<ParameterNames> parameterNamesForReadDataFromRtdb)
    {
      var handler = LoadRequest;
      handler?.Invoke(parameterNamesForReadDataFromRtdb);
    }

    public IEnumerable<IInformedObject> InformedObjects { get; }
  }
}
