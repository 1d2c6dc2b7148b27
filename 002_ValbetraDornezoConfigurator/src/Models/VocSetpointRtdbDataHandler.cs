/*
 * Wraps six unsigned-integer RTDB rows, three unit and three external PPM values, so each value
 * can be read by name.
 */
using System;
using Valbetra.Dornezo.Rtdb;

namespace Valbetra.Dornezo.Configurator.Models
{
    public class VocSetpointRtdbDataHandler : RtdbDataHandler
    {
        private readonly UIntRtdbRow _e1;
        private readonly UIntRtdbRow _e2;
        private readonly UIntRtdbRow _e3;

        private readonly UIntRtdbRow _u1;
        private readonly UIntRtdbRow _u2;
        private readonly UIntRtdbRow _u3;

        /// <summary>
        /// All six rows go to the base in one array, unit rows first and then external rows. Each
        /// row is also kept in its own field for the getters below.
        /// </summary>
        public VocSetpointRtdbDataHandler(UIntRtdbRow u1, UIntRtdbRow u2, UIntRtdbRow u3,
                UIntRtdbRow e1, UIntRtdbRow e2, UIntRtdbRow e3)
                : base(new IRtdbRow[]{u1, u2, u3, e1, e2, e3})
        {
            _u1 = u1;
            _u2 = u2;
            _u3 = u3;

            _e1 = e1;
            _e2 = e2;
            _e3 = e3;
        }

        /// <summary>
        /// Each getter reads the row's Data on every access, so no value is cached here.
        /// </summary>
        public UInt32 PPM1External
        {
            get { return _e1.Data; }
        }

        public UInt32 PPM1Unit
        {
            get { return _u1.Data; }
        }

        public UInt32 PPM2External
        {
            get { return _e2.Data; }
        }

        public UInt32 PPM2Unit
        {
            get { return _u2.Data; }
        }

        public UInt32 PPM3External
        {
            get { return _e3.Data; }
        }

        public UInt32 PPM3Unit
        {
            get { return _u3.Data; }
        }

        /// <summary>
        /// Calling this always throws, so the six values can only be read through the properties.
        /// </summary>
        protected override object GetValue()
        {
            throw new NotSupportedException();
        }
    }
}
