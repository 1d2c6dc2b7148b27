/*
 * Holds a progress value and a message for the view, which callers set together through
 * UpdateState, plus a shown flag.
 */
namespace Valbetra.Dornezo.Configurator.ViewModels
{
    using Valbetra.Dornezo.Core;
    using System;

    public interface IBoardCommunicationViewModel : IObserver
    {
        System.Int32 Progress { get; }
        System.String Message { get; }
        System.Boolean IsShown { get; }

        void UpdateState(string message, int progress);
    }
}
