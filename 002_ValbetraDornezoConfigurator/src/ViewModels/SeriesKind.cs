/*
 * Fourteen chart series ids, valued 0 to 13; RamIdxT5 comes first at 0, ahead of RamIdxT1 to
 * RamIdxT4.
 */
namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public enum SeriesKind
    {
        RamIdxT5 = 0,
        RamIdxT1 = 1,
        RamIdxT2 = 2,
        RamIdxT3 = 3,
        RamIdxT4 = 4,
        HALTaho1 = 5,
        HALTaho2 = 6,
        RamIdxRh3Corrected = 7,
        VOC = 8,
        HACCO2Val = 9,
        PreheaterDutyCycle = 10,
        HALByp_St = 11,
        HALDI1 = 12,
        HALDI2 = 13,
    }
}
