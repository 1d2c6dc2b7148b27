/*
 * Parameter database screen contract with separate read-only and writable parameter lists.
 * ReadParams and ReadRequest take no data, and WriteRequest hands out a ParameterRawData array for
 * writing. Reading a file and importing or exporting XML are further commands beside the read and
 * write commands.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Valbetra.Dornezo.Configurator.Models;
using Valbetra.Dornezo.Configurator.Policy;
using Valbetra.Dornezo.Rtdb.Models;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public interface IDatabaseViewModel : IRtdbDependent, ICitizen
    {
        ICommand ExportToXmlCommand { get; }
        ICommand FileReadCommand { get; }
        ICommand ImportFromXmlCommand { get; }
        ICommand ReadCommand { get; }
        ICommand WriteCommand { get; }
        IEnumerable<IParameterViewModel> ReadOnlyParameters { get; }
        IEnumerable<IParameterViewModel> WritableParameters { get; }

        void ReadParams();

        event Action ReadRequest;

        event Action<ParameterRawData[]> WriteRequest;
    }
}
