namespace Valbetra.Dornezo.Configurator.ViewModels
{
	using System;

	/// <summary>
	/// Представляет модель элемента перечисления.
	/// </summary>
	/// <typeparam name="T">Тип перечисления.</typeparam>
	public abstract class EnumItemViewModel<T>
		: IEnumItemViewModel<T>
	{
		/// <summary>
		/// Получает Value.
		/// </summary>
		public T Value { get; private set; }

		/// <summary>
		/// Получает Title.
		/// </summary>
		public string Title { get; private set; }

        /// <summary>
        /// Инициализация данных
        /// </summary>
        /// <param name="itemValue">Enum.</param>
        /// <param name="itemTitle">Текст.</param>
        public virtual void Init(T itemValue, string itemTitle)
		{
			// The manager creates items with the parameterless constructor and then calls Init, so
			// this is the only place Value and Title are set.
			this.Value = itemValue;
			this.Title = itemTitle;
		}
	}
}
