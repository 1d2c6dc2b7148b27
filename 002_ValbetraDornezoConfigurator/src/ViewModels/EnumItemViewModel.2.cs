/*
 * Base for enum list items: holds one value and its display title, both filled once by Init after
 * construction.
 */
namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public abstract class EnumItemViewModel<T> : IEnumItemViewModel<T>
    {
        private T value;
        private string title;

        public T Value
        {
            get { return value; }
        }

        public string Title
        {
            get { return title; }
        }

        /// <summary>
        /// EnumViewModelManager calls this right after new I(). Value and Title stay default until
        /// then.
        /// </summary>
        public virtual void Init(T itemValue, string itemTitle)
        {
            value = itemValue;
            title = itemTitle;
        }
    }
}
