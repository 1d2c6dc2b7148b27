/*
 * Handler type for LoadRequestCommand, which receives all of its data in one arguments object.
 */
namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public delegate void LoadRequestCommandEventHandler(LoadRequestCommandEventArgs args);
}
