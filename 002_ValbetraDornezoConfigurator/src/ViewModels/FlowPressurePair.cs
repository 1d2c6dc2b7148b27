/*
 * Immutable pairing of a flow with a pressure, the point type used by tables and interpolation.
 */
namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public struct FlowPressurePair
    {
        public FlowPressurePair(double flow, double pressure)
        {
            Flow = flow;
            Pressure = pressure;
        }

        public double Flow { get; }

        public double Pressure { get; }
    }
}
