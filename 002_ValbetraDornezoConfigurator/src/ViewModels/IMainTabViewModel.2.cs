/*
 * Main tab contract that groups the diagram view model and the board information view model.
 */
namespace Valbetra.Dornezo.Configurator.ViewModels
{
    using Valbetra.Dornezo.Configurator.Policy;

    public interface IMainTabViewModel : ICitizen
    {
        IDiagramViewModel DiagramViewModel { get; }

        IBoardInfoViewModal BoardInfoViewModal { get; }
    }
}
