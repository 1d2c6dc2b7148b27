/*
 * Holds a setting whose numeric value is shown as one of three fixed text levels instead of a
 * number. Setting Value notifies the bound Value and all three text properties and then raises
 * ReadRequest, so a listener can react to each assignment.
 */
using System;

using Valbetra.Dornezo.Configurator;
using Valbetra.Dornezo.Configurator.Properties;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public class RangeSettingTextViewModel : ViewModelLocal
    {
        //--------------------------------------------------------------------------
        #region Private Fields

        private bool _isEnabled;
        /// <summary>
        /// Starts at 1.0 and is stored and notified exactly as given.
        /// </summary>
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
                // No equality check, so every assignment notifies, even with an unchanged value.
                _isEnabled = value;
                RaisePropertyChanged("IsEnabled");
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

        public double Value
        {
            get { return _val; }
            set
            {
                // Every assignment notifies and raises ReadRequest, even when the value is
                // unchanged.
                _val = value;
                RaisePropertyChanged("Value");
                RaisePropertyChanged("ValueString");
                RaisePropertyChanged("ValueMaxString");
                RaisePropertyChanged("ValueMinString");
                // Fires after the notifications, with the new value already stored.
                RaiseReadRequest();
            }
        }

        public string ValueMaxString
        {
            // Fixed labels that do not depend on Value, although the Value setter re-notifies
            // them.
            get { return Resources.SettingsTab_Autosetpoint_VocSetpointHigh; }
        }

        public string ValueMinString
        {
            get { return Resources.SettingsTab_Autosetpoint_VocSetpointLow; }
        }

        public string ValueString
        {
            get
            {
                // Exact double comparison: 1.0 is medium and 2.0 is high. Every other value, such
                // as 0, 3 or 1.5, falls through to low.
                if (_val == 1.0) return Resources.SettingsTab_Autosetpoint_VocSetpointMedium;
                if (_val == 2.0) return Resources.SettingsTab_Autosetpoint_VocSetpointHigh;
                return Resources.SettingsTab_Autosetpoint_VocSetpointLow;
            }
        }

        #endregion

        //--------------------------------------------------------------------------
        #region Event Handlers

        public event Action ReadRequest;

        #endregion

        //--------------------------------------------------------------------------
        #region Constructors

        public RangeSettingTextViewModel()
        {
        }

        #endregion

        //--------------------------------------------------------------------------
        #region Private Methods

        private void RaiseReadRequest()
        {
            // Local copy so the null check and the call use the same handler list.
            var handler = ReadRequest;
            if (handler != null) handler();
        }

        #endregion
    }
}
