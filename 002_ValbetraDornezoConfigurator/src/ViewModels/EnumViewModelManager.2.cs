using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using Valbetra.Dornezo.Configurator.Properties;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public abstract class EnumViewModelManager<T, I> : ViewModelLocal where I: IEnumItemViewModel<T>, new()
    {
        private ObservableCollection<I> items;
        private I sel;
        /// <summary>
        /// Static in a generic class, so one flag is shared by all managers with the same T and I.
        /// It starts false, so the Userdefined warning appears only after something sets
        /// IsVisibleMessage to true.
        /// </summary>
        private static bool isVisibleMessage; 

        /// <summary>
        /// Items keep the order of the collection. If no value equals selected, sel stays default,
        /// which is null for reference item types.
        /// </summary>
        protected EnumViewModelManager(T selected, IEnumerable<T> collection, Func<T, string> titleGetter)
        {
            items = new ObservableCollection<I>();
            foreach (var item in collection)
            {
                var viewModel = new I();
                var value = item;
                // A null titleGetter falls back to the value's ToString.
                var title = titleGetter != null ? titleGetter(item) : item.ToString();
                viewModel.Init(value, title);
                items.Add(viewModel);
                if (Equals(item, selected))
                    sel = viewModel;
            }

            IsUserChanged = false;
        }

        public IEnumerable<I> Items
        {
            get { return items; }
        }

        /// <summary>
        /// The setter raises a change for "Items", the read-only view of the same field. Selected
        /// is left as is and may refer to an item that is no longer in the new collection.
        /// </summary>
        public ObservableCollection<I> CollectionItems
        {
            get { return items; }
            set
            {
                items = value;
                RaisePropertyChanged("Items");
            }
        }

        /// <summary>
        /// Re-announces the list and raises Changed with the current selection, even if the
        /// selection did not change.
        /// </summary>
        public void UpdateView()
        {
            RaisePropertyChanged("Items");
            RaiseChanged();
        }

        public bool IsVisibleMessage
        {
            get { return isVisibleMessage; }
            set
            {
                isVisibleMessage = value;
                RaisePropertyChanged("IsVisibleMessage");
            }
        }

        /// <summary>
        /// Only this path marks the selection as a user change. A null assignment is ignored, so
        /// the previous item stays selected.
        /// </summary>
        public I Selected
        {
            get { return sel; }
            set
            {
                if (value != null)
                {
                    sel = value;
                    IsUserChanged = true;
                    RaisePropertyChanged("Selected");
                    RaiseChanged();
                  
                    // sel.Value is boxed, and Equals between different enum types is false. For a
                    // DigitalInput2Kind manager only the DigitalInput2Kind comparisons can match.
                    // For other T, such as FireplaceInHouse, none match.
                    if (sel.Value.Equals(DigitalInput1Kind.Kitchen1) ||
                        sel.Value.Equals(DigitalInput1Kind.Kitchen2) ||
                        sel.Value.Equals(DigitalInput2Kind.Kitchen1) ||
                        sel.Value.Equals(DigitalInput2Kind.Kitchen2))
                    {
                        var firepl = false;
                        // Only Di1 and Di2 items carry the fireplace flag. Any other item type
                        // leaves firepl false, so no message is shown.
                        if (sel is Di1ItemViewModel)
                            firepl = (sel as Di1ItemViewModel).FirePlaceIsPresent;
                        else if (sel is Di2ItemViewModel)
                            firepl = (sel as Di2ItemViewModel).FirePlaceIsPresent;
                        if (firepl)
                            CustomMessageBox.Show(Resources.ExtOverrideSettings_KitchenMessage,
                                Resources.Splash_WarningMessageWindowTitle, MessageBoxButton.OK,
                                MessageBoxImage.Exclamation);
                    }

                    if (sel.Value.Equals(DigitalInput1Kind.Userdefined1) ||
                        sel.Value.Equals(DigitalInput1Kind.Userdefined2) ||
                        sel.Value.Equals(DigitalInput2Kind.Userdefined1) ||
                        sel.Value.Equals(DigitalInput2Kind.Userdefined2))
                    {                        
                        // The warning shows once and then clears the shared flag, so later
                        // Userdefined picks stay silent until the flag is set again.
                        if(IsVisibleMessage)
                        {
                            CustomMessageBox.Show(Resources.Warning_message_Userdefined_override,
                                Resources.Splash_WarningMessageWindowTitle, MessageBoxButton.OK,
                                MessageBoxImage.Exclamation);
                            IsVisibleMessage = false;
                        }
                     }

                }
            }
        }

        /// <summary>
        /// Receives the current Selected, which can be null.
        /// </summary>
        public event Action<I> Changed;

        public void RaiseChanged()
        {
            var eh = Changed;
            if (eh != null) eh(Selected);
        }

        /// <summary>
        /// Selects by value without touching IsUserChanged. An unmatched value leaves the selection
        /// unchanged. The loop does not stop at a match, so duplicate values would notify once for
        /// each match.
        /// </summary>
        public void SetSelected(T newSelect)
        {
            foreach (var item in Items)
            {
                if (Equals(newSelect, item.Value))
                {
                    sel = item;
                    RaisePropertyChanged("Selected");
                    RaiseChanged();
                }
            }
        }

        /// <summary>
        /// Raises no Changed event. The first match wins. An unmatched value clears the selection
        /// to default(I), unlike SetSelected.
        /// </summary>
        internal void SetSelectedWithoutNotify(T newSelect)
        {        
            foreach (var item in Items)
            {
                if (Equals(newSelect, item.Value))
                {
                    sel = item;
                    RaisePropertyChanged("Selected");
                    return;
                }
            }
            sel = default(I);
            RaisePropertyChanged("Selected");
        }

        /// <summary>
        /// Set false by the constructor and true by the Selected setter. Nothing shown resets it.
        /// </summary>
        public bool IsUserChanged { get; private set; }
    }
}
