/*
 * Main tab contract that exposes a board info view model and a diagram view model.
 */
using Valbetra.Dornezo.Configurator.Policy;
using Valbetra.Dornezo.Rtdb.Models;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public interface IMainTabViewModel :  ICitizen
    {
        IBoardInfoViewModal BoardInfoViewModal { get; }

        IDiagramViewModel DiagramViewModel { get; }
    }
}
