using System;
using System.Windows.Input;
using Valbetra.Dornezo.Configurator.Models;
using Valbetra.Dornezo.Configurator.Properties;
using GalaSoft.MvvmLight.CommandWpf;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    /// <summary>
    /// One entry in the split button's drop-down, tied to a single fixed mode. Visible starts
    /// false, so the entry stays hidden until UpdateMode has been called at least once.
    /// </summary>
    public sealed class SplBtnSupButtonViewModel : ViewModelLocal
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="SplBtnSupButtonViewModel" /> class.
        /// </summary>
        /// <param name="mode">The mode.</param>
        public SplBtnSupButtonViewModel(BoardBusinessLogicStates mode)
        {
            Select = new RelayCommand(OnSelect);
            Mode = mode;
            // The title is read once here, so it does not follow a later change of the resource
            // culture.
            Title = GetString(mode);
        }

        /// <summary>
        ///     Gets the mode.
        /// </summary>
        /// <value>The mode.</value>
        public BoardBusinessLogicStates Mode { get; }

        /// <summary>
        ///     Gets a value indicating whether this <see cref="SplBtnSupButtonViewModel" /> is visible.
        /// </summary>
        /// <value><c>true</c> if visible; otherwise, <c>false</c>.</value>
        public bool Visible { get; private set; }

        /// <summary>
        ///     Gets the command select.
        /// </summary>
        /// <value>The command select.</value>
        public ICommand Select { get; }

        /// <summary>
        ///     Gets the title.
        /// </summary>
        /// <value>The title.</value>
        public string Title { get; }

        /// <summary>
        ///     Returns the display name of the state
        /// </summary>
        /// <param name="val">The Value</param>
        /// <returns>DisplayName</returns>
        public static string GetString(BoardBusinessLogicStates val)
        {
            // Demand is shown with the Auto text. Any state without a case here, including a value
            // outside the enum, shows as Unknown instead of throwing.
            switch (val)
            {
                case BoardBusinessLogicStates.Standby:
                    return Resources.System_BLState_Standby;
                case BoardBusinessLogicStates.Manual:
                    return Resources.System_BLState_Manual;
                case BoardBusinessLogicStates.Demand:
                    return Resources.System_BLState_Auto;
                case BoardBusinessLogicStates.WeekProgram:
                    return Resources.System_BLState_WeekProgram;
                case BoardBusinessLogicStates.Servoflow:
                    return Resources.System_BLState_ServoFlow;
                case BoardBusinessLogicStates.Away:
                    return Resources.System_BLState_Away;
                case BoardBusinessLogicStates.Summer:
                    return Resources.System_BLState_Summer;
                case BoardBusinessLogicStates.DiOverride:
                    return Resources.System_BLState_DIOverride;
                case BoardBusinessLogicStates.BmsOverride:
                    return Resources.System_BLState_BmsOverride;
                case BoardBusinessLogicStates.Fireplace:
                    return Resources.System_BLState_FirePlace;
                case BoardBusinessLogicStates.Installer:
                    return Resources.System_BLState_Installer;
                case BoardBusinessLogicStates.FailSafe1:
                    return Resources.System_BLState_FailSafe1;
                case BoardBusinessLogicStates.FailSafe2:
                    return Resources.System_BLState_FailSafe2;
                case BoardBusinessLogicStates.FailOff:
                    return Resources.System_BLState_FailOff;
                case BoardBusinessLogicStates.DefrostOff:
                    return Resources.System_BLState_DefrostOff;
                case BoardBusinessLogicStates.Defrost:
                    return Resources.System_BLState_Defrost;
                case BoardBusinessLogicStates.Night:
                    return Resources.System_BLState_Night;
                default:
                    return Resources.System_BLState_Unknown;
            }
        }

        public void OnSelected()
        {
            // If nothing is subscribed, selecting the entry does nothing.
            Selected?.Invoke(this);
        }

        public event Action<SplBtnSupButtonViewModel> Selected;

        /// <summary>
        ///     Updates the mode.
        /// </summary>
        /// <param name="curState">State of the cur.</param>
        internal void UpdateMode(BoardBusinessLogicStates curState)
        {
            // An entry is hidden while the unit is already in its mode, so the list never offers
            // the current state.
            Visible = curState != Mode;

            // Visible has a private setter with no notification of its own, so bindings only
            // update because the change is raised here.
            RaisePropertyChanged(nameof(Visible));
        }

        /// <summary>
        ///     Called when [select].
        /// </summary>
        private void OnSelect()
        {
            OnSelected();
        }
    }
}
