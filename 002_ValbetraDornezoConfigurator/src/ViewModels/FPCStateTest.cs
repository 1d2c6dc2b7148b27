/*
 * Decodes one unit's status byte: bit 0 into E14 (0 or 1), bit 1 into E16 (0 or 2), bits 2–4 into
 * State. For example, 0x05 gives E14 1, E16 0 and Closed.
 */
namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public class FPCStateTest
    {
        public FPCStateTest(byte value)
        {
            E14 = (byte)(value & 0x01);
            E16 = (byte)(value & 0x02);

            switch (value & 0x1C)
            {
                case 0x04: State = FPCstate.Closed;
                    break;

                case 0x08: State = FPCstate.Closing;
                    break;

                default: State = (FPCstate)(value & 0x1C);
                    break;
            }
        }

        public byte E14 { get; set; }

        public byte E16 { get; set; }

        public FPCstate State { get; set; }
    }
}
