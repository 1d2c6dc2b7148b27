/*
 * State codes rising in steps of 4, from Fail at 0 up to NotDefine3 at 28.
 */
namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public enum FPCstate
    {
        Fail = 0,
        Closing = 4,
        Closed = 8,
        Opening = 12,
        Opened = 16,
        NotDefine1 = 20,
        NotDefine2 = 24,
        NotDefine3 = 28,
    }
}
