/*
 * Groups the diagram and board info view models for the main tab. Both are supplied by the caller
 * and fixed after construction.
 */
namespace Valbetra.Dornezo.Configurator.ViewModels
{
    using Valbetra.Dornezo.Configurator.Policy;

    public class MainTabViewModel : CitizenViewModel, IMainTabViewModel
    {
        /// <summary>
        /// The arguments are stored as given, with no null checks.
        /// </summary>
        public MainTabViewModel(IDiagramViewModel dvm, IBoardInfoViewModal bivm)
            : base(CitizenId.TabMain)
        {
            this.DiagramViewModel = dvm;

            this.BoardInfoViewModal = bivm;
        }

        public IBoardInfoViewModal BoardInfoViewModal
        {
            get;
            private set;
        }

        public IDiagramViewModel DiagramViewModel
        {
            get;
            private set;
        }
    }
}
