/*
 * Minimal selectable component: a read-only name and a settable selection flag.
 */
namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public interface IComponentViewModel
    {
        bool IsSelected { get; set; }

        string Name { get; }
    }
}
