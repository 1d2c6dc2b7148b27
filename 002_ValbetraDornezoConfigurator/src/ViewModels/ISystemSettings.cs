/*
 * Holds customer settings and per-unit settings with a current unit id and a demo flag.
 * GetUnitSettings looks a unit up by id, OpenUnitDefaultSettings yields a unit's parameters with
 * their ranges, and GetParameterRawData turns such parameters into a raw data array.
 */
using System.Collections.Generic;
using Valbetra.Dornezo.Rtdb.Models;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public interface ISystemSettings
    {
        bool IsDemoSettings { get; set; }

        CustomerSettings CustomerSettings { get; }

        IEnumerable<UnitSettings> UnitsSettings { get; }

        int CurrentUnit { get; set; }

        ParameterRawData[] GetParameterRawData(IEnumerable<ParameterWithRange> parameterWithRanges);

        UnitSettings GetUnitSettings(int id);

        IEnumerable<ParameterWithRange> OpenUnitDefaultSettings(UnitSettings unit);

        void ReinitUnitsSettings();
    }
}
