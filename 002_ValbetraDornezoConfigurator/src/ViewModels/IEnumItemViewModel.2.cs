/*
 * Pairs a value of any type with its display title, both set together by Init.
 */
namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public interface IEnumItemViewModel<T>
    {
        T Value { get; }
        string Title { get; }
        void Init(T itemValue, string itemTitle);
    }
}
