namespace Valbetra.Dornezo.Configurator.ViewModels
{
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Runtime.CompilerServices;
	using System.Windows;
	using Valbetra.Dornezo.Configurator.Properties;

	/// <summary>
	/// Представляет модель перечисления.
	/// </summary>
	/// <typeparam name="T">Тип перечисления.</typeparam>
	/// <typeparam name="I">Элемент, реализующий интерфейс IEnumItemViewModel.</typeparam>
	public abstract class EnumViewModelManager<T, I>
		: ViewModelLocal
		where I : IEnumItemViewModel<T>, new()
	{   
		/// <summary>
		/// Признак воспроизведения сообщения.
		/// </summary>
		private static bool isVisibleMessage;
 
		/// <summary>
		/// Выставленный элемент.
		/// </summary>
		private I sel;
	
		/// <summary>
		/// Элементы.
		/// </summary>
		private ObservableCollection<I> items;

		/// <summary>
		/// Инициализирует новый экземпляр класса <see cref="EnumViewModelManager{T,I}"/>.
		/// </summary>
		/// <param name="selected">value.</param>
		/// <param name="collection">Список.</param>
		/// <param name="titleGetter">Функция для получения текста.</param>
		protected EnumViewModelManager(
			T selected, 
			IEnumerable<T> collection, 
			Func<T, string> titleGetter)
		{
			this.items = new ObservableCollection<I>();

			foreach (T t in collection)
			{
				I item = new I();
				item.Init(t, titleGetter != null ? titleGetter(t) : t.ToString());
				this.items.Add(item);

				// If several listed values equal selected, the last one wins. If none does, sel
				// stays null.
				if (Equals(t, selected))
				{
					this.sel = item;
				}
			}

			// Building the list is not a user edit. Only the Selected setter turns this flag on.
			IsUserChanged = false;
		}

		/// <summary>
		/// Событие на изменение элемента Selected.
		/// </summary>
		public event Action<I> Changed;

		/// <summary>
		/// Получает или задает Признак того, что значение было изменено пользователем.
		/// </summary>
		public bool IsUserChanged { get; private set; }

		/// <summary>
		/// Признак запрета повторного воспроизведения сообщения.
		/// </summary>
		public bool IsVisibleMessage
		{
			get
			{
				// This is a static field in a generic type, so there is one flag per closed type:
				// all DI1 managers share one and all DI2 managers share another. It starts false.
				return isVisibleMessage;
			}

			set
			{
				isVisibleMessage = value;
				this.RaisePropertyChanged("IsVisibleMessage");
			}
		}

		/// <summary>
		/// Получает или задает Selected.
		/// </summary>
		public I Selected
		{
			get
			{
				return this.sel;
			}

			set
			{
				// A null assignment is ignored, so a binding cannot clear the selection through
				// this setter.
				if (value != null)
				{
					this.sel = value;
					this.IsUserChanged = true;
					this.RaisePropertyChanged("Selected");
					this.RaiseChanged();
					
                    // Предупреждение при выборе в менеджере режима "Kitchen_1" и "Kitchen_2".
                    if (this.sel.Value.Equals(DigitalInput1Kind.Kitchen1) || 
                        this.sel.Value.Equals(DigitalInput1Kind.Kitchen2) ||
                        this.sel.Value.Equals(DigitalInput2Kind.Kitchen1) ||
                        this.sel.Value.Equals(DigitalInput2Kind.Kitchen2))
                    {
                        // Enum Equals is false for a boxed value of another enum type, so each
                        // manager matches only its own two Kitchen kinds. The warning appears only
                        // when the chosen item is flagged FirePlaceIsPresent.
                        var p = false;
                        if (this.sel is Di1ItemViewModel)
                        {
                            p = ((Di1ItemViewModel)(object)this.sel).FirePlaceIsPresent;
                        }
                        else if (this.sel is Di2ItemViewModel)
                        {
                            p = ((Di2ItemViewModel)(object)this.sel).FirePlaceIsPresent;
                        }

                        if (p)
                        {
                        CustomMessageBox.Show(
                            Properties.Resources.ExtOverrideSettings_KitchenMessage,
                            Properties.Resources.Splash_WarningMessageWindowTitle,
                            MessageBoxButton.OK,
                            MessageBoxImage.Exclamation);
                        }
                    }
					
                    // Предупреждение при выборе в менеджере режима "Userdefined1" и "Userdefined2".
					if (this.sel.Value.Equals(DigitalInput1Kind.Userdefined1) || 
                        this.sel.Value.Equals(DigitalInput1Kind.Userdefined2) ||
                        this.sel.Value.Equals(DigitalInput2Kind.Userdefined1) ||
                        this.sel.Value.Equals(DigitalInput2Kind.Userdefined2))
					{
						// Shown once. Clearing the flag suppresses the warning for every manager
						// of this type until something sets it true again.
						if (this.IsVisibleMessage)
						{
							CustomMessageBox.Show(
								Properties.Resources.Warning_message_Userdefined_override,
								Properties.Resources.Splash_WarningMessageWindowTitle,
								MessageBoxButton.OK,
								MessageBoxImage.Exclamation);
							this.IsVisibleMessage = false;
						}
					}
                }
			}
		}

		/// <summary>
		/// Получает Items.
		/// </summary>
		public IEnumerable<I> Items
		{
			get
			{
				return this.items;
			}
		}

        /// <summary>
		/// Получает или задает CollectionItems.
		/// </summary>
		public ObservableCollection<I> CollectionItems
		{
			get
			{
				return this.items;
			}

			set
			{
				this.items = value;
				this.RaisePropertyChanged("Items");
			}
		}

		/// <summary>
		/// Вызывает событие генерации.
		/// </summary>
		public void RaiseChanged()
		{
			Action<I> handler = this.Changed;
			handler?.Invoke(this.Selected);
		}

		/// <summary>
		/// Задает Selected на основе значения.
		/// </summary>
		/// <param name="newSelect">New Selected.</param>
		public void SetSelected(T newSelect)
		{
			// There is no early exit, so every matching item is assigned and raises Changed. With
			// no match, the selection and IsUserChanged stay as they were.
			foreach (var value in this.Items)
			{
				if (Equals(newSelect, value.Value))
				{
					this.sel = value;
					this.RaisePropertyChanged("Selected");
					this.RaiseChanged();
				}
			}
		}

		/// <summary>
		/// Событие для обновления таблицы.
		/// </summary>
		public void UpdateView()
		{
			this.RaisePropertyChanged("Items");
			this.RaiseChanged();
		}

		internal void SetSelectedWithoutNotify(T newSelect)
		{
			// Unlike SetSelected, this never raises Changed. An unknown value clears the selection
			// to null instead of keeping the old one.
			foreach (var value in this.Items)
			{
				if (Equals(newSelect, value.Value))
				{
					this.sel = value;
					this.RaisePropertyChanged("Selected");

					return;
				}
			}

			this.sel = default(I);
			this.RaisePropertyChanged("Selected");
		}
	}
}
