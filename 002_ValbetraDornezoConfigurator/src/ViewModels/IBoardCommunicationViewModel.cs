/*
 * Board communication display contract. UpdateState passes a message and a progress value
 * together, and the view reads them back with IsShown.
 */
namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public interface IBoardCommunicationViewModel : Core.IObserver
    {
        bool IsShown { get; }

        int Progress { get; }

        string Message { get; }

        void UpdateState(string message, int progress);
    }
}
