/*
 * Demand-mode contract: a program choice, a visibility flag, and a save command, with parameter
 * values leaving through WriteParameters as one array.
 */
using Valbetra.Dornezo.Rtdb.Models;
using System;
using System.Windows.Input;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public interface IDemandModeViewModel
    {
        event Action<ParameterRawData[]> WriteParameters;
        bool IsVisible { get; set; }
        DemandModePrograms Program { get; set; }
        ICommand SaveCommand { get; }
    }
}
