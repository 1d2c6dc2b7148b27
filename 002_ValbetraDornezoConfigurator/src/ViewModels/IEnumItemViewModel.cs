/*
 * Pairs a value of type T with a display title; Init supplies both in a single call.
 */
using System.Diagnostics.CodeAnalysis;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public interface IEnumItemViewModel<T>
    {
        string Title { get; }

        T Value { get; }

        void Init(T itemValue, string itemTitle);
    }
}
