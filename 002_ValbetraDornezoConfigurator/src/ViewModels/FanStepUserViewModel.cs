/*
 * Holds the extract and supply speed ratios of one named fan step, each with its own minimum and
 * maximum, and keeps the ratios inside those bounds. Callers feed values through the Update
 * methods, which act only when the value differs and then clamp the matching ratio. Every property
 * setter raises PropertyChanged only on a real change. The ParameterNames passed in identify the
 * step's current, maximum and minimum parameters, and the two current-value names are exposed for
 * lookups.
 */
using Valbetra.Dornezo.Rtdb;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
	public class FanStepUserViewModel : ViewModelLocal
    {
		/// <summary>
		/// Argument order differs from field order: for both extract and supply the max name comes
		/// before the min name.
		/// </summary>
		public FanStepUserViewModel(ParameterNames parNameextract,ParameterNames parNamesupply,
            ParameterNames parNameextractmax, ParameterNames parNameextractmin,
            ParameterNames parNamesupplymax, ParameterNames parNamesupplymin, string stepName)
        {
            ParamNameExtract = parNameextract;
            _pnextractmin = parNameextractmin;
            _pnextractmax = parNameextractmax;

            ParamNameSupply = parNamesupply;
            _pnsupplymax = parNamesupplymax;
            _pnsupplymin = parNamesupplymin;
            Name = stepName;
        }

        /// <summary>
        /// Names of the limit parameters; stored with the step but not exposed.
        /// </summary>
        readonly ParameterNames _pnextractmax;

        readonly ParameterNames _pnextractmin;

        readonly ParameterNames _pnsupplymax;

        readonly ParameterNames _pnsupplymin;

        /// <summary>
        /// Backing fields start at 0, so until the limits arrive a max of 0 clamps any ratio to 0
        /// on the next Update call.
        /// </summary>
        uint _maxspeedRatioextract;

        uint _maxspeedRatiosupply;

        uint _minspeedRatioextract;

        uint _minspeedRatiosupply;

        uint _speedRatioextract;

        uint _speedRatiosupply;

        public ParameterNames ParamNameExtract { get; }

        public ParameterNames ParamNameSupply { get; }

        public string Name { get; }

        /// <summary>
        /// Setting this directly does not clamp; only the Update methods call AdjastExtract.
        /// </summary>
        public uint SpeedRatioExtract
		{
            get
            {
                return _speedRatioextract;
            }

            set
            {
                if (_speedRatioextract != value)
                {
                    _speedRatioextract = value;
                    RaisePropertyChanged("SpeedRatioExtract");
                }
            }
		}

        public uint SpeedRatioExtractMax 
        {
            get
            {
                return _maxspeedRatioextract;
            }

            set
            {
                if (_maxspeedRatioextract != value)
                {
                    _maxspeedRatioextract = value;
                    RaisePropertyChanged("SpeedRatioExtractMax");
                }
            }
        }

        public uint SpeedRatioExtractMin 
        {
            get
            {
                return _minspeedRatioextract;
            }

            set
            {
                if (_minspeedRatioextract != value)
                {
                    _minspeedRatioextract = value;
                    RaisePropertyChanged("SpeedRatioExtractMin");
                }
            }
        }

        public uint SpeedRatioSupply 
        {
            get
            {
                return _speedRatiosupply;
            }

            set
            {
                if (_speedRatiosupply != value)
                {
                    _speedRatiosupply = value;
                    RaisePropertyChanged("SpeedRatioSupply");
                }
            }
        }

        public uint SpeedRatioSupplyMax 
        {
            get
            {
                return _maxspeedRatiosupply;
            }

            set
            {
                if (_maxspeedRatiosupply != value)
                {
                    _maxspeedRatiosupply = value;
                    RaisePropertyChanged("SpeedRatioSupplyMax");
                }
            }
        }

        public uint SpeedRatioSupplyMin 
        {
            get
            {
                return _minspeedRatiosupply;
            }

            set
            {
                if (_minspeedRatiosupply != value)
                {
                    _minspeedRatiosupply = value;
                    RaisePropertyChanged("SpeedRatioSupplyMin");
                }
            }
        }

        /// <summary>
        /// Limits and value can arrive in any order, and each Update reclamps against the current
        /// bounds. E.g. a value of 50 with max still 0 becomes 0, and it does not come back when
        /// max later rises to 80.
        /// </summary>
        public void UpdateExtract(uint value)
        {
            if (SpeedRatioExtract != value)
            {
                SpeedRatioExtract = value;
                AdjastExtract();
            }
        }

        public void UpdateExtractMax(uint maxvalue)
        {
            if (SpeedRatioExtractMax != maxvalue)
            {
                SpeedRatioExtractMax = maxvalue;
                AdjastExtract();
            }
        }

        public void UpdateExtractMin(uint minvalue)
        {
            if (SpeedRatioExtractMin != minvalue)
            {
                SpeedRatioExtractMin = minvalue;
                AdjastExtract();
            }
        }

        public void UpdateSupply(uint value)
        {
            if (SpeedRatioSupply != value)
            {
                SpeedRatioSupply = value;
                AdjastSupply();
            }            
        }

        public void UpdateSupplyMax(uint maxvalue)
        {
            if (SpeedRatioSupplyMax != maxvalue)
            {
                SpeedRatioSupplyMax = maxvalue;
                AdjastSupply();
            }            
        }

        public void UpdateSupplyMin(uint minvalue)
        {
            if (SpeedRatioSupplyMin != minvalue)
            {
                SpeedRatioSupplyMin = minvalue;
                AdjastSupply();
            }            
        }

        /// <summary>
        /// Min is applied before max, so if min exceeds max the max wins. E.g. min 40, max 30 and
        /// value 20: the value is raised to 40 and then lowered to 30, and each step raises its own
        /// notification.
        /// </summary>
        private void AdjastExtract()
        {
            if (SpeedRatioExtract < SpeedRatioExtractMin)
            {
                SpeedRatioExtract = SpeedRatioExtractMin;
            }
            if (SpeedRatioExtract > SpeedRatioExtractMax)
            {
                SpeedRatioExtract = SpeedRatioExtractMax;
            }
        }

        /// <summary>
        /// Same min-then-max rule for the supply ratio.
        /// </summary>
        private void AdjastSupply()
        {
            if ( SpeedRatioSupply < SpeedRatioSupplyMin)
            {
                SpeedRatioSupply = SpeedRatioSupplyMin;
            }
            if ( SpeedRatioSupply > SpeedRatioSupplyMax)
            {
                SpeedRatioSupply = SpeedRatioSupplyMax;
            }
        }
    }
}
