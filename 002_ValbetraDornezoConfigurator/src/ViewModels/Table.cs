namespace Valbetra.Dornezo.Configurator.ViewModels
{
    /// <summary>
    /// A value type: assigning a Table copies all three columns and their parts, so edits to a copy
    /// do not reach the original.
    /// </summary>
    public struct Table
    {
        /// <summary>
        /// низкий уровень
        /// </summary>
        public Collumn Low;

        /// <summary>
        /// средний уровень
        /// </summary>
        public Collumn Medium;

        /// <summary>
        /// высокий уровень
        /// </summary>
        public Collumn High;

        /// <summary>
        /// Ppm2 is an auto-property while Ppm1 and Ppm3 are fields, so only Ppm2 cannot be passed
        /// by ref.
        /// </summary>
        public struct Part
        {
            public PoluttionSensorKinde PoluttionSensor;

            /// <summary>
            /// первый уровень параметра качества
            /// </summary>
            public uint Ppm1;

            /// <summary>
            /// второй уровень показателя качества
            /// </summary>
            public uint Ppm2 { get; set; }

            /// <summary>
            /// третий уровень показателя качества
            /// </summary>
            public uint Ppm3;
        }

        public struct Collumn
        {
            public VocSetPointKind SetPointKind;

            public Part Co2;
            
            public Part Voc;
        }
    }
}
