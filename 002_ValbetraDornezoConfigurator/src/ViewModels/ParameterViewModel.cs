using System;
using System.Diagnostics.CodeAnalysis;
using Valbetra.Dornezo.Rtdb;
using Valbetra.Dornezo.Rtdb.Models;
using Valbetra.Dornezo.Rtdb.Properties;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    /// <summary>
    /// Модель для отображения параметра.
    /// </summary>
    public sealed class ParameterViewModel : ViewModelLocal, IParameterViewModel
    {
        private bool isSel;

        private string edit;

        private string val;

        private bool isValid = true;

        /// <summary>
        /// Инициализирует экземпляр класса <see cref="ParameterViewModel"/>.
        /// </summary>
        /// <param name="row">Строка данных.</param>
        public ParameterViewModel(IRtdbRow row)
        {
            if (row == null)
            {
                throw new ArgumentNullException("row");
            }

            // Row is stored before Editor and Value are set, because both read Row.Data.
            Row = row;
            // Editor and Value start out equal. After that only Value follows the row, and Editor
            // keeps what the user typed.
            Editor = Value = Row.Data.ToString();
            // This subscription is never removed, so the row keeps this view model reachable.
            Row.Changed += delegate { Value = Row.Data.ToString(); };
            string rmKeyName = Row.Name.ToString();
            string name;
            try
            {
                // The resource key is the parameter name. ResourceManager returns null for a
                // missing key, so Description can be null or empty.
                name = Resources.ResourceManager.GetString(rmKeyName);
            }
            catch
            {
                name = string.Empty;
            }

            Description = name;
            }

        #region IParameterViewModel

        /// <summary>
        /// Получает значение, показывающее, что данные не прошли проверку корректности.
        /// </summary>
        public bool IsInvalid
        {
            get { return !isValid; }
        }

        /// <summary>
        /// Получает диапазон допустимых значений.
        /// </summary>
        public Range Range { get; set; }

        /// <summary>
        /// Получает имя параметра.
        /// </summary>
        public ParameterNames ParamName
        {
            get { return Row.Name; }
        }

        /// <summary>
        /// Получает имя элемента коллекции.
        /// </summary>
        public string Name
        {
            get { return ParamName.ToString(); }
        }

        /// <summary>
        /// Получает актуальное значение.
        /// </summary>
        public string Value
        {
            get
            {
                return val;
            }

            private set
            {
                // Notifies only on a real change, so repeated row updates with the same text raise
                // nothing.
                if (val != value)
                {
                    val = value;
                    RaisePropertyChanged("Value");
                }
            }
        }

        /// <summary>
        /// Получает или задает новое значение.
        /// </summary>
        public string Editor
        {
            get
            {
                return edit;
            }

            set
            {
                // Raises PropertyChanged on every set, even when the text is unchanged.
                edit = value;
                RaisePropertyChanged("Editor");
            }
        }

        /// <summary>
        /// Получает или задает значение, показывающее, что данные прошли проверку корректности.
        /// </summary>
        public bool IsValid
        {
            get
            {
                return isValid;
            }

            set
            {
                isValid = value;
                // IsInvalid is derived from isValid, so both properties are notified.
                RaisePropertyChanged("IsValid");
                RaisePropertyChanged("IsInvalid");
            }
        }

        /// <summary>
        /// Получает или задает значение, показывающее, что параметр выделен или неактивен.
        /// </summary>
        [SuppressMessage(
            "Microsoft.StyleCop.CSharp.MaintainabilityRules",
            "SA1401:FieldsMustBePrivate",
            Justification = "Reviewed. Suppression is OK here.")]
        public bool IsSelected
        {
            get
            {
                return isSel;
            }

            set
            {
                isSel = value;
                RaisePropertyChanged("IsSelected");
            }
        }

        /// <summary>
        /// Получает строку данных.
        /// </summary>
        public IRtdbRow Row { get; }

        #endregion

        #region Свойства

        /// <summary>
        /// Получает описание параметра.
        /// </summary>
        public string Description { get; }

        #endregion
    }
}
