using System;
using Valbetra.Dornezo.Configurator.Models;
using Valbetra.Dornezo.Configurator.Policy;
using Valbetra.Dornezo.Core;
using Unity;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    /// <summary>
    /// Split button view model. The main part sends the last chosen mode again, and the drop-down
    /// offers six modes. The button's enabled state is driven through a citizen registered under
    /// EnaChangeMode.
    /// </summary>
    public sealed class SplButtonViewModel : CitizenViewModel
    {
        private bool _isEnable;
        private bool isDropDownOpen;
        private readonly SplButtonViewModelCitizen _splButtonViewModelCitizen;
        private string currentModeTitle;
        private string lastModeTitle;

        public SplButtonViewModel() : base(CitizenId.EnaChangeMode)
        {
            // Opens new submenus
            AutoSub = new SplBtnSupButtonViewModel(BoardBusinessLogicStates.Demand);
            ManualSub = new SplBtnSupButtonViewModel(BoardBusinessLogicStates.Manual);
            WeekSub = new SplBtnSupButtonViewModel(BoardBusinessLogicStates.WeekProgram);
            AwaySub = new SplBtnSupButtonViewModel(BoardBusinessLogicStates.Away);
            FireSub = new SplBtnSupButtonViewModel(BoardBusinessLogicStates.Fireplace);
            SummerSub = new SplBtnSupButtonViewModel(BoardBusinessLogicStates.Summer);

            // Event of selecting the mode handles the submenu
            AutoSub.Selected += Selected;
            ManualSub.Selected += Selected;
            WeekSub.Selected += Selected;
            AwaySub.Selected += Selected;
            FireSub.Selected += Selected;
            SummerSub.Selected += Selected;

            // Initially mode is Auto
            Mode = AutoSub.Mode;
            // Mode starts as Demand, so clicking the main part before any selection requests
            // Demand. CurrentModeTitle stays null until the first Changed notification.
            LastModeTitle = AutoSub.Title;

            // Created last, so registration with the policeman happens after all sub-entries and
            // their handlers are in place.
            _splButtonViewModelCitizen = new SplButtonViewModelCitizen(this);
        }

        /// <summary>
        ///     Gets the mode.
        /// </summary>
        /// <value>The mode.</value>
        public BoardBusinessLogicStates Mode { get; set; }

        /// <summary>
        ///     Gets a value indicating whether this instance is enable.
        /// </summary>
        /// <value><c>true</c> if this instance is enable; otherwise, <c>false</c>.</value>
        public bool IsEnable
        {
            get { return _isEnable; }
            set
            {
                _isEnable = value;
                RaisePropertyChanged(nameof(IsEnable));
            }
        }

        /// <summary>
        ///     Gets a value indicating whether this instance is open.
        /// </summary>
        /// <value><c>true</c> if this instance is open; otherwise, <c>false</c>.</value>
        public bool IsOpen
        {
            get { return isDropDownOpen; }
            set
            {
                isDropDownOpen = value;
                RaisePropertyChanged(nameof(IsOpen));
            }
        }

        /// <summary>
        ///     Gets the automatic sub.
        /// </summary>
        /// <value>The automatic sub.</value>
        public SplBtnSupButtonViewModel AutoSub { get; }

        /// <summary>
        ///     Gets the away sub.
        /// </summary>
        /// <value>The away sub.</value>
        public SplBtnSupButtonViewModel AwaySub { get; }

        /// <summary>
        ///     Gets the fire sub.
        /// </summary>
        /// <value>The fire sub.</value>
        public SplBtnSupButtonViewModel FireSub { get; }

        /// <summary>
        ///     Gets the manual sub.
        /// </summary>
        /// <value>The manual sub.</value>
        public SplBtnSupButtonViewModel ManualSub { get; }

        /// <summary>
        ///     Gets the week sub.
        /// </summary>
        /// <value>The week sub.</value>
        public SplBtnSupButtonViewModel WeekSub { get; }

        /// <summary>
        ///     Gets the summer sub.
        /// </summary>
        /// <value>The summer sub.</value>
        public SplBtnSupButtonViewModel SummerSub { get; }

        /// <summary>
        ///     Gets or sets the current mode.
        /// </summary>
        /// <value>The current mode.</value>
        public string CurrentModeTitle
        {
            get { return currentModeTitle; }
            set
            {
                currentModeTitle = value;
                RaisePropertyChanged(nameof(CurrentModeTitle));
            }
        }

        /// <summary>
        ///     Gets the last mode.
        /// </summary>
        /// <value>The last mode.</value>
        public string LastModeTitle
        {
            get { return lastModeTitle; }
            private set
            {
                lastModeTitle = value;
                RaisePropertyChanged(nameof(LastModeTitle));
            }
        }

        public void OnClick()
        {
            OnTakeMode(Mode);
        }

        public void OnTakeMode(BoardBusinessLogicStates newMode)
        {
            TakeMode?.Invoke(newMode);
        }

        public void SetDependency(BusinessLogicStateRtdbDataHandler blstate)
        {
            // Each call adds another handler and none is ever removed, so call this once per
            // handler instance. The lambda keeps this view model reachable for as long as blstate
            // is. CurrentModeTitle follows the state the unit reports, while LastModeTitle follows
            // the user's last pick, so the two can differ.
            blstate.Changed += () =>
            {
                // Current mode on button
                CurrentModeTitle = SplBtnSupButtonViewModel.GetString(blstate.Value);

                // Hide current mode in submenu
                AutoSub.UpdateMode(blstate.Value);
                ManualSub.UpdateMode(blstate.Value);
                WeekSub.UpdateMode(blstate.Value);
                AwaySub.UpdateMode(blstate.Value);
                FireSub.UpdateMode(blstate.Value);
                SummerSub.UpdateMode(blstate.Value);
            };
        }

        public event Action<BoardBusinessLogicStates> TakeMode;

        private void Selected(SplBtnSupButtonViewModel obj)
        {
            // Mode and LastModeTitle change even when no TakeMode handler is attached.
            Mode = obj.Mode;
            LastModeTitle = obj.Title;
            // The drop-down closes before TakeMode is raised, so a handler that takes time or
            // shows a dialog does not run with the menu still open.
            IsOpen = false;
            OnTakeMode(Mode);
        }

        private sealed class SplButtonViewModelCitizen : ICitizen
        {
            private readonly SplButtonViewModel target;

            internal SplButtonViewModelCitizen(SplButtonViewModel target)
            {
                this.target = target;
                InstanceManager.Container.Resolve<IPoliceman>().Register(this);
            }

            public void Arrest()
            {
                // Arrest and Release only flip IsFree and leave the button untouched. Enabling and
                // disabling go through IsBusy, which maps straight onto IsEnable.
                IsFree = false;
            }

            public void Release()
            {
                IsFree = true;
            }

            public bool IsFree { get; private set; }

            public bool IsBusy
            {
                get { return target.IsEnable; }
                set { target.IsEnable = value; }
            }

            public CitizenId Id => CitizenId.EnaChangeMode;
        }
    }
}
