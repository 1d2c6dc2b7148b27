/*
 * Shows fan pressures, fan control values and estimated air flows for the calibration screen, fed
 * by real-time database handlers. SetDepending must be called once to cache the handlers and
 * subscribe to their Changed events. After that, each handler rewrites one or two display strings,
 * and every setter raises a property change for binding. Flow estimates depend on two flags shared
 * between callbacks: initial calibration must be done and no calibration may be running, otherwise
 * the flow texts keep their placeholder. The owning calibration view model sets the running flag
 * through ChangeCalibrationStatus.
 */
namespace Valbetra.Dornezo.Configurator.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Globalization;

    using GalaSoft.MvvmLight;

    using Models;
    using Rtdb;

    /// <summary>
    /// Marked not localizable; the strings it exposes are formatted numbers and placeholders.
    /// </summary>
    [Localizable(false)]
    public sealed class CalibrationFansStatusViewModel : ViewModelBase, IRtdbDependent
    {
        /// <summary>
        /// True while a calibration run is active; set only by ChangeCalibrationStatus, and it
        /// blocks flow estimates.
        /// </summary>
        private bool _isCalibration;
        /// <summary>
        /// Mirrors the InitialCalDone database value; flow estimates are computed only while it is
        /// true.
        /// </summary>
        private bool _isCalibrationDone;
        /// <summary>
        /// Pressure outputs 1 and 2 feed the supply and exhaust pressure texts respectively.
        /// </summary>
        private FloatRtdbDataHandler _po1;

        private FloatRtdbDataHandler _po2;
        private string _exhaustFlow;
        private string _exhaustPressure;
        private string _exhaustSpeed;
        private string _supplyFlow;
        private string _supplyPressure;
        private string _supplySpeed;
        /// <summary>
        /// Calibration flow, scaled by each fan control value over that side's weekly calibration
        /// value to estimate flow.
        /// </summary>
        private UIntRtdbDataHandler _calFlow;
        private UIntRtdbDataHandler _extFanCtrl;

        /// <summary>
        /// Only its Changed event is used, to run FlowChanged; its value is never read here.
        /// </summary>
        private UIntRtdbDataHandler _nominalFlowEx;
        private UIntRtdbDataHandler _supFanCtrl;
        private UIntRtdbDataHandler _weeklyCalFlowEx;
        private UIntRtdbDataHandler _weeklyCalFlowSupl;

        /// <summary>
        /// Placeholders shown until the first database change; flows stay at "-" until FlowChanged
        /// can compute them.
        /// </summary>
        public CalibrationFansStatusViewModel()
        {
            this.SupplyPressure = "—";
            this.ExhaustPressure = "—";
            this.SupplySpeed = "—";
            this.ExhaustSpeed = "—";
            this.ExhaustFlow = "-";
            this.SupplyFlow = "-";
        }

        public string ExhaustFlow
        {
            get { return _exhaustFlow; }
            private set
            {
                _exhaustFlow = value;
                this.RaisePropertyChanged("ExhaustFlow");
            }
        }

        public string ExhaustPressure
        {
            get { return _exhaustPressure; }
            private set
            {
                _exhaustPressure = value;
                this.RaisePropertyChanged("ExhaustPressure");
            }
        }

        public string ExhaustSpeed
        {
            get { return _exhaustSpeed; }
            private set
            {
                _exhaustSpeed = value;
                this.RaisePropertyChanged("ExhaustSpeed");
            }
        }

        public string SupplyFlow
        {
            get { return _supplyFlow; }
            private set
            {
                _supplyFlow = value;
                this.RaisePropertyChanged("SupplyFlow");
            }
        }

        public string SupplyPressure
        {
            get { return _supplyPressure; }
            private set
            {
                _supplyPressure = value;
                this.RaisePropertyChanged("SupplyPressure");
            }
        }

        public string SupplySpeed
        {
            get { return _supplySpeed; }
            private set
            {
                _supplySpeed = value;
                this.RaisePropertyChanged("SupplySpeed");
            }
        }

        /// <summary>
        /// The handlers must be cached before subscribing, because the callbacks read these fields.
        /// Calling this twice subscribes each callback twice.
        /// </summary>
        public void SetDepending(DataManager dataManager)
        {
            this._calFlow = dataManager.CalibrationFlow;
            this._weeklyCalFlowEx = dataManager.WeeklyCalibrationFlowEx;
            this._weeklyCalFlowSupl = dataManager.WeeklyCalibrationFlowSupl;
            this._nominalFlowEx = dataManager.NominalFlowEx;

            this._po1 = dataManager.PressOut1;
            this._po2 = dataManager.PressOut2;
            this._supFanCtrl = dataManager.SupplyFanCtrl;
            this._extFanCtrl = dataManager.ExtractFANCtrl;

            this._po1.Changed += PressureChanged;
            this._po2.Changed += PressureChanged;
            this._supFanCtrl.Changed += FanCtrlChanged;
            this._extFanCtrl.Changed += FanCtrlChanged;
            this._nominalFlowEx.Changed += FlowChanged;

            // When initial calibration is reported as not done, the flow texts go back to "-" so
            // stale estimates disappear; a true value only enables the next estimate.
            dataManager.InitialCalDone.Changed += () =>
                {
                    _isCalibrationDone = dataManager.InitialCalDone.Value;
                    if (!_isCalibrationDone)
                    {
                        ChangeCalibrationStatus(false);
                    }
                };
        }

        /// <summary>
        /// Declares no parameter dependencies; returns an empty array.
        /// </summary>
        public IEnumerable<ParameterNames> GetDependending()
        {
            return new ParameterNames[0];
        }

        /// <summary>
        /// Called on every start and stop of a calibration. Either way the flow texts revert to "-"
        /// and are recomputed on the next NominalFlowEx change.
        /// </summary>
        public void ChangeCalibrationStatus(bool isCalibr)
        {
            this._isCalibration = isCalibr;

            this.ExhaustFlow = "-";
            this.SupplyFlow = "-";
        }

        /// <summary>
        /// Both control values are reformatted whenever either fan control changes, since both
        /// handlers share this callback.
        /// </summary>
        private void FanCtrlChanged()
        {
            string supCtrlVal = this._supFanCtrl.Value.ToString(CultureInfo.InvariantCulture);
            string extCtrlVal = this._extFanCtrl.Value.ToString(CultureInfo.InvariantCulture);
            SupplySpeed = supCtrlVal;
            ExhaustSpeed = extCtrlVal;
        }

        /// <summary>
        /// Runs only on NominalFlowEx changes. Each estimate is fan control × calibration flow ÷
        /// that side's weekly calibration flow, rounded half to even by Math.Round; for example,
        /// control 60, calibration flow 500 and weekly value 50 give "600". A zero weekly value
        /// skips that side and leaves its previous text.
        /// </summary>
        private void FlowChanged()
        {
            if (this._isCalibrationDone && this._isCalibration == false)
            {
                if (_weeklyCalFlowEx.Value != 0)
                {
                    var vExFlow = (double)(this._extFanCtrl.Value * this._calFlow.Value) / _weeklyCalFlowEx.Value;
                    ExhaustFlow = Math.Round(vExFlow).ToString(CultureInfo.InvariantCulture);
                }

                if (_weeklyCalFlowSupl.Value != 0)
                {
                    var vSupFlow = (double)(this._supFanCtrl.Value * this._calFlow.Value) / _weeklyCalFlowSupl.Value;
                    SupplyFlow = Math.Round(vSupFlow).ToString(CultureInfo.InvariantCulture);
                }
            }
        }

        private void PressureChanged()
        {
            // "{0:0}" rounds to a whole number using the current culture, so 123.6 becomes "124";
            // both pressures are always refreshed together.
            string po1 = string.Format("{0:0}", _po1.Value);
            string po2 = string.Format("{0:0}", _po2.Value);
            SupplyPressure = po1;
            ExhaustPressure = po2;
        }
    }
}
