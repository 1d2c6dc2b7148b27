/*
 * Keeps, for one named fan step, an extract and a supply speed ratio, each with a lower and an
 * upper limit. It also gives a chart label converter the bypass axis labels. The plain setters
 * store a value and notify bindings only when it differs. The Update methods go through those
 * setters and then clamp the ratio into its limits, so only the Update path keeps a ratio in
 * range. All six numbers start at zero, so limits must be set before ratios: on a fresh object,
 * UpdateExtract(50) is clamped down to the maximum of 0.
 */
using Valbetra.Dornezo.Core;
using Valbetra.Dornezo.Rtdb;
using Valbetra.Dornezo.Rtdb.Models;
using Microsoft.Practices.ObjectBuilder2;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public class FanStepUserViewModel : ViewModelLocal
    {
        /// <summary>
        /// The current extract ratio and its limits are uint, so none of them can go below zero.
        /// </summary>
        uint speedRatioextract;
        uint maxspeedRatioextract;
        uint minspeedRatioextract;

        uint speedRatiosupply;
        uint maxspeedRatiosupply;
        uint minspeedRatiosupply;

        /// <summary>
        /// These parameter names are fixed at construction; only the extract and supply names are
        /// exposed, while the min and max names stay in fields.
        /// </summary>
        private readonly string name;
        private readonly ParameterNames pnextract;
        private readonly ParameterNames pnextractmin;
        private readonly ParameterNames pnextractmax;
        private readonly ParameterNames pnsupply;
        private readonly ParameterNames pnsupplymin;
        private readonly ParameterNames pnsupplymax;

        /// <summary>
        /// Initilaize an object of FanStepUserViewModel.
        /// </summary>
        public FanStepUserViewModel(ParameterNames parNameextract, ParameterNames parNamesupply,
                                            ParameterNames parNameextractmax, ParameterNames parNameextractmin,
                                            ParameterNames parNamesupplymax, ParameterNames parNamesupplymin,
                                            string stepName)
        {
            // The arguments arrive as extract, supply, extract max, extract min, supply max,
            // supply min, so callers must pass each max before its min.
            pnextract = parNameextract;
            pnextractmin = parNameextractmin;
            pnextractmax = parNameextractmax;
            pnsupply = parNamesupply;
            pnsupplymax = parNamesupplymax;
            pnsupplymin = parNamesupplymin;
            name = stepName;
        }

        /// <summary>
        /// Gets name of step.
        /// </summary>
        public string Name => name;

        /// <summary>
        /// Gets name of parameter limit step (Host quide).
        /// </summary>
        public ParameterNames ParamNameExtract => pnextract;
        /// <summary>
        /// Gets name of parameter limit step (Host quide).
        /// </summary>
        public ParameterNames ParamNameSupply => pnsupply;

        /// <summary>
        /// Gets and Sets value of SpeedRatioExtract.
        /// </summary>
        public uint SpeedRatioExtract
        {
            get { return speedRatioextract; }
            set
            {
                // Equal values are ignored, so bindings get no redundant PropertyChanged. This
                // setter does not clamp, so a value outside the limits stays until an Update
                // method runs.
                if (speedRatioextract != value)
                {
                    speedRatioextract = value;
                    RaisePropertyChanged("SpeedRatioExtract");
                }
            }
        }

        /// <summary>
        /// Gets and Sets value of SpeedRatioExtractMin.
        /// </summary>
        public uint SpeedRatioExtractMin
        {
            get { return minspeedRatioextract; }
            set
            {
                if (minspeedRatioextract != value)
                {
                    minspeedRatioextract = value;
                    RaisePropertyChanged("SpeedRatioExtractMin");
                }
            }
        }

        /// <summary>
        /// Gets and Sets value of SpeedRatioExtractMax.
        /// </summary>
        public uint SpeedRatioExtractMax
        {
            get { return maxspeedRatioextract; }
            set
            {
                if (maxspeedRatioextract != value)
                {
                    maxspeedRatioextract = value;
                    RaisePropertyChanged("SpeedRatioExtractMax");
                }
            }
        }

        /// <summary>
        /// Gets and Sets value of SpeedRatioSupply.
        /// </summary>
        public uint SpeedRatioSupply
        {
            get { return speedRatiosupply; }
            set
            {
                if (speedRatiosupply != value)
                {
                    speedRatiosupply = value;
                    RaisePropertyChanged("SpeedRatioSupply");
                }
            }
        }
        /// <summary>
        /// Gets and Sets value of SpeedRatioSupplyMin.
        /// </summary>
        public uint SpeedRatioSupplyMin
        {
            get { return minspeedRatiosupply; }
            set
            {
                if (minspeedRatiosupply != value)
                {
                    minspeedRatiosupply = value;
                    RaisePropertyChanged("SpeedRatioSupplyMin");
                }
            }
        }
        /// <summary>
        /// Gets and Sets value of SpeedRatioSupplyMax.
        /// </summary>
        public uint SpeedRatioSupplyMax
        {
            get { return maxspeedRatiosupply; }
            set
            {
                if (maxspeedRatiosupply != value)
                {
                    maxspeedRatiosupply = value;
                    RaisePropertyChanged("SpeedRatioSupplyMax");
                }
            }
        }
        /// <summary>
        /// Changes the lower extract limit and pulls the ratio up to it if needed; an unchanged
        /// limit returns without clamping.
        /// </summary>
        public void UpdateExtractMin(uint minvalue)
        {
            if (SpeedRatioExtractMin != minvalue)
            {
                SpeedRatioExtractMin = minvalue;
                AdjastExtract();
            }
        }
        /// <summary>
        /// Example: with limits 20..80 and ratio 70, UpdateExtractMax(60) stores 60 and
        /// AdjastExtract then lowers the ratio to 60.
        /// </summary>
        public void UpdateExtractMax(uint maxvalue)
        {
            if (SpeedRatioExtractMax != maxvalue)
            {
                SpeedRatioExtractMax = maxvalue;
                AdjastExtract();
            }
        }
        /// <summary>
        /// Stores the requested ratio and then clamps it, so UpdateExtract(10) with limits 20..80
        /// ends at 20 and raises SpeedRatioExtract twice.
        /// </summary>
        public void UpdateExtract(uint value)
        {
            if (SpeedRatioExtract != value)
            {
                SpeedRatioExtract = value;
                AdjastExtract();
            }
        }

        /// <summary>
        /// Clamps against the minimum first and the maximum second, so the maximum wins if the
        /// limits cross: limits 50 and 30 turn ratio 10 into 50 and then into 30.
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
        /// The supply counterparts clamp through AdjastSupply and never touch the extract ratio.
        /// </summary>
        public void UpdateSupplyMin(uint minvalue)
        {
            if (SpeedRatioSupplyMin != minvalue)
            {
                SpeedRatioSupplyMin = minvalue;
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
        public void UpdateSupply(uint value)
        {
            if (SpeedRatioSupply != value)
            {
                SpeedRatioSupply = value;
                AdjastSupply();
            }
        }

        private void AdjastSupply()
        {
            if (SpeedRatioSupply < SpeedRatioSupplyMin)
            {
                SpeedRatioSupply = SpeedRatioSupplyMin;
            }
            if (SpeedRatioSupply > SpeedRatioSupplyMax)
            {
                SpeedRatioSupply = SpeedRatioSupplyMax;
            }
        }
    }

    /// <summary>
    /// Supplies AxisDefine.BypassAxis as the label set the base converter works from.
    /// </summary>
    internal class BypassAxisValueToLabelConverter : AxisValueToLabelConverter
    {
        protected override AxisLabels[] GetLabels() => AxisDefine.BypassAxis;
    }
}
