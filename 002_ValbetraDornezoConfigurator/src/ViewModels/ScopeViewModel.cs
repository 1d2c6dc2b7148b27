/*
 * Holds a numeric value with Min and Max for binding; Min and Max are stored and announced as set,
 * while Value notifies bindings and ValueChanged subscribers only when it moves by more than 0.01.
 */
using System;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public class ScopeViewModel : ViewModelLocal
    {
        private double _max;
        private double _min;
        private double _value;

        public double Max
        {
            get { return _max; }
            set
            {
                _max = value;
                RaisePropertyChanged("Max");
            }
        }

        public double Min
        {
            get { return _min; }
            set
            {
                _min = value;
                RaisePropertyChanged("Min");
            }
        }

        public double Value
        {
            get
            {
                return _value;
            }
            set
            {
                // Changes of 0.01 or less are ignored entirely, so going from 5.00 to 5.005 keeps
                // 5.00 and raises nothing; Min and Max are not enforced here.
                if (Math.Abs(_value - value) > .01)
                {
                    _value = value;
                    RaisePropertyChanged("Value");
                    OnValueChanged(_value);
                }
            }
        }

        public event Action<double> ValueChanged;



        private void OnValueChanged(double val)
        {
            ValueChanged?.Invoke(val);
        }
    }
}
