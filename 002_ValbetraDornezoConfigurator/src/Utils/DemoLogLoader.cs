/*
 * Simulates a log download for demo use: LoadLog starts a run and sets the progress maximum, then
 * the caller polls ReadPart, which reports the next part index to the ProgressMaster on each call
 * until the run ends.
 */
using System;
using Valbetra.Dornezo.Configurator.DeviceLogsManager;
using Valbetra.Dornezo.Rtdb;

namespace Valbetra.Dornezo.Configurator.Utils
{
    internal class DemoLogLoader
    {
        private const int MaxParts = 5;

        private readonly ProgressMaster pm;

        private bool isBusy;
        private int currentPart;

        public DemoLogLoader(ProgressMaster prgMst)
        {
            if (prgMst == null)
            {
                throw new ArgumentNullException("prgMst");
            }

            this.pm = prgMst;
        }

        public LogKind LogKind { get; private set; }

        public LogReadRequestResult LoadLog(LogKind logKind)
        {
            // A second request while a run is active is rejected, and the active run is not
            // restarted.
            if (this.isBusy)
            {
                return LogReadRequestResult.Rejected;
            }

            this.LogKind = logKind;

            this.currentPart = 0;
            this.isBusy = true;
            this.pm.SetMax(MaxParts);

            return LogReadRequestResult.Accepted;
        }

        public bool ReadPart()
        {
            if (!this.isBusy)
            {
                return false;
            }

            // Parts 0 to 5 are reported on six calls. The seventh call (currentPart 6) ends the
            // run and returns true. Later calls return false until LoadLog runs again.
            if (this.currentPart > MaxParts)
            {
                this.isBusy = false;
                return true;
            }

            this.pm.RaiseProgressChanged(this.currentPart);

            this.currentPart++;

            return false;
        }
    }
}
