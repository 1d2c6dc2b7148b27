/*
 * Holds a numeric setting together with its bounds, default and exponent for a bound range
 * control, and shows the value as text through a format string. Setting Value notifies Value and
 * ValueString and then raises ReadRequest. The other properties only notify themselves.
 */
using System;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public class RangeSettingViewModel : ViewModelLocal
    {
        //--------------------------------------------------------------------------
        #region Private Fields

        //--------------------------------------------------------------------------
        private bool _isEnabled;
        /// <summary>
        /// Minimum, Maximum and Default are only stored here, and Value is never clamped or checked
        /// against them.
        /// </summary>
        private double _def;
        private double _max;
        private double _min;
        private double _exp = 1.0;
        private double _val;

        #endregion

        //--------------------------------------------------------------------------
        #region Public Properties

        //--------------------------------------------------------------------------
        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                // Setters notify on every assignment, even when the value is unchanged.
                _isEnabled = value;
                RaisePropertyChanged("IsEnabled");
            }
        }

        public double Default
        {
            get { return _def; }
            set
            {
                _def = value;
                RaisePropertyChanged("Default");
            }
        }

        public double Exponent
        {
            get { return _exp; }
            set
            {
                _exp = value;
                RaisePropertyChanged("Exponent");
            }
        }

        public double Maximum
        {
            get { return _max; }
            set
            {
                _max = value;
                RaisePropertyChanged("Maximum");
            }
        }

        public double Minimum
        {
            get { return _min; }
            set
            {
                _min = value;
                RaisePropertyChanged("Minimum");
            }
        }

        public double Value
        {
            get { return _val; }
            set
            {
                _val = value;
                RaisePropertyChanged("Value");
                RaisePropertyChanged("ValueString");
                // Raised on each assignment after the notifications, with the new value already
                // stored.
                RaiseReadRequest();
            }
        }

        /// <summary>
        /// Changing the format raises nothing, so ValueString refreshes only on the next Value
        /// assignment.
        /// </summary>
        public string ValueFormat { get; set; }
        /// <summary>
        /// With the default "0" format the number is rounded to a whole number; for example, 12.6
        /// shows as "13".
        /// </summary>
        public string ValueString { get { return _val.ToString(ValueFormat); } }

        #endregion

        //--------------------------------------------------------------------------
        #region Event Handlers

        public event Action ReadRequest;

        #endregion

        //--------------------------------------------------------------------------
        #region Constructors

        public RangeSettingViewModel()
        {
            // Whole-number display unless a caller sets another format.
            ValueFormat = "0";
        }

        #endregion

        //--------------------------------------------------------------------------
        #region Private Methods

        private void RaiseReadRequest()
        {
            var handler = ReadRequest;
            if (handler != null) handler();
        }

        #endregion
    }
}
