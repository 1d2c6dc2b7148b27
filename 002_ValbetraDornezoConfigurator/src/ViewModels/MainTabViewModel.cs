/*
 * Holds the diagram and board-info view models for the main tab, passes CitizenId.TabMain to its
 * base and exposes both constructor arguments as read-only properties.
 */
using Valbetra.Dornezo.Configurator.Policy;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public class MainTabViewModel : CitizenViewModel, IMainTabViewModel
    {
        public MainTabViewModel(IDiagramViewModel dvm, IBoardInfoViewModal bivm)
            : base(CitizenId.TabMain)
        {
            DiagramViewModel = dvm;
            BoardInfoViewModal = bivm;
        }

        public IBoardInfoViewModal BoardInfoViewModal { get; }

        public IDiagramViewModel DiagramViewModel { get; }
    }
}
