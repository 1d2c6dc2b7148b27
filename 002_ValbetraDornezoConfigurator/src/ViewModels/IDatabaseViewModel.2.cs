/*
 * Parameter table contract: parameters are split into read-only and writable lists, and the read
 * and write commands sit alongside ReadRequest and WriteRequest.
 */
namespace Valbetra.Dornezo.Configurator.ViewModels
{
    using Valbetra.Dornezo.Configurator.Models;
    using Valbetra.Dornezo.Configurator.Policy;
    using Valbetra.Dornezo.Rtdb.Models;
    using System;
    using System.Collections.Generic;
    using System.Windows.Input;

    public interface IDatabaseViewModel : IRtdbDependent, ICitizen
    {
        ICommand ReadCommand { get; }
        ICommand WriteCommand { get; }
        ICommand ExportToXmlCommand { get; }
        ICommand ImportFromXmlCommand { get; }
        ICommand FileReadCommand { get; }
        event System.Action ReadRequest;
        /// <summary>
        /// WriteRequest hands over raw values as one array, so a subscriber gets one batch per
        /// request.
        /// </summary>
        event System.Action<ParameterRawData[]> WriteRequest;
        IEnumerable<IParameterViewModel> ReadOnlyParameters { get; }
        IEnumerable<IParameterViewModel> WritableParameters { get; }
    }
}
