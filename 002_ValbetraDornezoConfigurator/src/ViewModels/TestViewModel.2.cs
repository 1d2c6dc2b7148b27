/*
 * Holds the test pages for the tests tab: bypass, preheat and fire-damper part view models,
 * filtered by the customer's include flags, with one of them current. Changing the current part
 * raises PartChanged and asks WPF to requery command state. Two informed objects, returned by
 * InformedObjects, set isCanChange when the data manager begins or finishes an exchange load. The
 * firmware-version handler exists only after SetDepending is called with the data manager. Once
 * that version reads below 583, the fire-damper part is removed from the list.
 */
namespace Valbetra.Dornezo.Configurator.ViewModels
{
    #region Usings

    using Valbetra.Dornezo.Configurator.Models;
    using Valbetra.Dornezo.Configurator.Policy;
    using Valbetra.Dornezo.Core;
    using Valbetra.Dornezo.Rtdb;

    using Microsoft.Practices.Unity;

    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Windows.Input;

    #endregion

    public class TestViewModel : CitizenViewModel, ITestViewModel
    {
        #region Fields

        private readonly IBoardInfoViewModal boardInfoViewModal;

        private ObservableCollection<TestPartViewModel> testParts;

        private TestPartViewModel currentTestPart;

        private readonly BypassTestViewModel bypassViewModel;

        private readonly PreheatTestViewModel preheat;

        private readonly FireDamperTestViewModel fireDamper;

        private readonly IEnumerable<IInformedObject> io;

        private readonly ISystemSettings systemSettings;
        private bool isCanChange;
        private bool wasRemove;
        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Rebuilds the list from bypass and preheat only, dropping each one that its customer flag
        /// excludes. The list is replaced rather than edited, and the TestParts notification makes
        /// bindings pick up the new instance. With both excluded the list is empty, and
        /// CurrentTestPart keeps its old value.
        /// </summary>
        public void UpdateList()
        {
            var list = new ObservableCollection<TestPartViewModel>();
            list.Add(this.bypassViewModel);
            list.Add(this.preheat);
            if (!this.systemSettings.CustomerSettings.IsBypassInclude)
            {
                list.Remove(this.bypassViewModel);
            }

            if (!this.systemSettings.CustomerSettings.IsPreheaterInclude)
            {
                list.Remove(this.preheat);
            }

            this.testParts = list;
            this.RaisePropertyChanged("TestParts");
            if (list.Count > 0)
            {
                this.CurrentTestPart = this.testParts[0];
            }
        }
        /// <summary>
        /// Filters the same way as UpdateList but with the fire damper included, so here the list
        /// always has at least one part and a first part is always selected. The PartChanged raised
        /// by that selection reaches no handler, because nothing can subscribe before the
        /// constructor returns.
        /// </summary>
        public TestViewModel(IBoardInfoViewModal bivm)
            : base(CitizenId.TabTests)
        {
            this.systemSettings = InstanceManager.Container.Resolve<ISystemSettings>();

            this.boardInfoViewModal = bivm;
            this.bypassViewModel = new BypassTestViewModel();
            this.preheat = new PreheatTestViewModel();
            this.fireDamper = new FireDamperTestViewModel();
            var list = new ObservableCollection<TestPartViewModel>
                           {
                               this.bypassViewModel,
                               this.preheat,
                               this.fireDamper
                           };
            if (!this.systemSettings.CustomerSettings.IsBypassInclude)
            {
                list.Remove(this.bypassViewModel);
            }

            if (!this.systemSettings.CustomerSettings.IsPreheaterInclude)
            {
                list.Remove(this.preheat);
            }

            this.testParts = list;
            if (list.Count > 0)
            {
                this.CurrentTestPart = this.testParts[0];
            }

            // The finish notification is wired to OnLoadFinished and the begin notification to
            // OnLoadStarted. InformedObjects is the only place either one is exposed.
            var finishLoadNotification = new InformedObject(ApplicationEventTypes.DataManagerFinishExchangeLoad);
            finishLoadNotification.Informed += this.OnLoadFinished;
            var startNotification = new InformedObject(ApplicationEventTypes.DataManagerBeginExchangeLoad);
            startNotification.Informed += this.OnLoadStarted;

            this.io = new InformedObject[] { finishLoadNotification, startNotification };
            this.isCanChange = true;
        }

        #endregion

        #region Public Events

        public event Action<TestPartViewModel> PartChanged;

        public event Action<IEnumerable<ParameterNames>> LoadRequest;

        #endregion

        #region Public Properties

        public bool IsOldVersion { get; set; }

        public IBoardInfoViewModal BoardInfoViewModal
        {
            get
            {
                return this.boardInfoViewModal;
            }
        }

        public BypassTestViewModel Bypass
        {
            get
            {
                return this.bypassViewModel;
            }
        }

        public PreheatTestViewModel Preheater
        {
            get
            {
                return this.preheat;
            }
        }

        public FireDamperTestViewModel FireDamper
        {
            get
            {
                return this.fireDamper;
            }
        }

        public IEnumerable<TestPartViewModel> TestParts
        {
            get { return this.testParts; }
        }

        public TestPartViewModel CurrentTestPart
        {
            get
            {
                return this.currentTestPart;
            }
            set
            {
                // PartChanged is raised before the property notification.
                // InvalidateRequerySuggested then makes WPF re-check CanExecute on bound commands.
                this.currentTestPart = value;
                this.OnPartChanged(this.currentTestPart);
                this.RaisePropertyChanged("CurrentTestPart");
                CommandManager.InvalidateRequerySuggested();
            }
        }

        public IEnumerable<IInformedObject> InformedObjects
        {
            get { return this.io; }
        }

        #endregion

        #region Public Methods and Operators

        public void SetDepending(DataManager dataManager)
        {
            this.AttachHandlers(dataManager.FirmwareVer);
        }

        #endregion

        #region Methods

        #region Private Methods

        /// <summary>
        /// Each call adds another Changed handler. The handler recomputes IsOldVersion on every
        /// firmware change; for example, 582 gives true and 583 gives false. wasRemove ensures the
        /// fire damper is removed at most once, and a later newer value sets IsOldVersion false
        /// without putting the part back. IsOldVersion is an auto-property, so its notification is
        /// raised here by hand.
        /// </summary>
        private void AttachHandlers(UIntRtdbDataHandler FirmwareVer)
        {
            FirmwareVer.Changed += () => 
            { 
                this.IsOldVersion = FirmwareVer.Value < 583;
                if (this.IsOldVersion && (!wasRemove))
                {
                    this.testParts.Remove(this.fireDamper);
                    wasRemove = true;
                    this.RaisePropertyChanged("TestParts");
                }
                this.RaisePropertyChanged("IsOldVersion");
            };
        }
        /// <summary>
        /// Copying the delegate to a local first means an unsubscribe between the null check and
        /// the call cannot cause a null reference.
        /// </summary>
        private void RaiseLoadRequest(IEnumerable<ParameterNames> parameterNamesForReadDataFromRtdb)
        {
            var temp = this.LoadRequest;
            if (temp != null)
            {
                temp(parameterNamesForReadDataFromRtdb);
            }
        }

        private void OnPartChanged(TestPartViewModel partViewModel)
        {
            var temp = this.PartChanged;
            if (temp != null)
            {
                temp(partViewModel);
            }
        }

        #endregion
        #region IInformedObjectSource

        /// <summary>
        /// The start of an exchange load sets isCanChange true and its finish sets it false; each
        /// also asks WPF to requery command CanExecute.
        /// </summary>
        private void OnLoadStarted(object sender, InformedEventArgs args)
        {
            this.isCanChange = true;
            CommandManager.InvalidateRequerySuggested();
        }

        private void OnLoadFinished(object sender, InformedEventArgs args)
        {
            this.isCanChange = false;
            CommandManager.InvalidateRequerySuggested();
        }

        #endregion
        #endregion
    }
}
