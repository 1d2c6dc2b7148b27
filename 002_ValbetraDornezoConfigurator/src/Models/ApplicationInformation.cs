/*
 * Plain data holders: the application's current account and work mode, which can be replaced at
 * any time, and a board system pairing a numeric id with a name fixed at construction.
 */
using Valbetra.Dornezo.Configurator.Policy;

namespace Valbetra.Dornezo.Configurator.Models {
    public class ApplicationInformation : IApplicationInformation {
        public Account Account { get; set; }
        public AppWorkMode Mode { get; set; }
    }


    public class BoardSystem {
        public BoardSystem(int id, string name) {
            BoardId = id;
            BoardName = name;
        }

        public int BoardId { get; }
        public string BoardName { get; }
    }
}
