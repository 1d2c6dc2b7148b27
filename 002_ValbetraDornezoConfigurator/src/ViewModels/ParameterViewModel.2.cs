/*
 * Wraps one RTDB row for display and editing. Value mirrors the row's data as text through the
 * row's Changed event. Editor starts with the same text and afterwards holds user input on its
 * own. The description is looked up in the RTDB resource strings, keyed by the parameter name.
 */
namespace Valbetra.Dornezo.Configurator.ViewModels
{
    #region With ReSharper directives

    // ReSharper disable ImplicitlyCapturedClosure

    #endregion

    using System;
    using Valbetra.Dornezo.Rtdb;
    using Valbetra.Dornezo.Rtdb.Models;

    public sealed class ParameterViewModel : ViewModelLocal, IParameterViewModel
    {
        private readonly IRtdbRow row;

        private string val;

        private string edit;

        private bool isSel;

        private bool isValid = true;

        private readonly string description;

        public ParameterViewModel(IRtdbRow row)
        {
            if(row == null)
            {
                throw new ArgumentNullException("row");
            }

            this.row = row;

            // Editor is set only here. Later row changes update Value alone, so pending edits are
            // not overwritten.
            this.Editor = this.Value = this.row.Data.ToString();

            this.row.Changed += r => this.Value = r.Data.ToString();

            var name = this.row.Name.ToString();

            string desc;

            // ResourceManager returns null for an unknown name and can throw if the resources
            // cannot be loaded. A throw gives an empty description, while a missing key leaves it
            // null.
            try
            {
                desc = Valbetra.Dornezo.Rtdb.Properties.Resources.ResourceManager.GetString(name);
            }
            catch
            {
                desc = string.Empty;
            }

            this.description = desc;
        }

        public Range Range { get; set; }

        public ParameterNames ParamName
        {
            get
            {
                return this.row.Name;
            }
        }

        public string Name
        {
            get
            {
                return this.ParamName.ToString();
            }
        }

        public string Value
        {
            get
            {
                return this.val;
            }

            private set
            {
                // Skips the notification when the text is unchanged, so repeated row updates with
                // the same data do not refresh bindings.
                if(this.val == value)
                {
                    return;
                }

                this.val = value;

                this.RaisePropertyChanged("Value");
            }
        }

        public string Editor
        {
            get
            {
                return this.edit;
            }

            set
            {
                this.edit = value;

                this.RaisePropertyChanged("Editor");
            }
        }

        public bool IsValid
        {
            get
            {
                return this.isValid;
            }

            // IsInvalid is derived from this field, so it is notified together with IsValid.
            set
            {
                this.isValid = value;

                this.RaisePropertyChanged("IsValid");

                this.RaisePropertyChanged("IsInvalid");
            }
        }

        public bool IsInvalid
        {
            get
            {
                return !this.isValid;
            }
        }

        public bool IsSelected
        {
            get
            {
                return this.isSel;
            }

            set
            {
                this.isSel = value;

                this.RaisePropertyChanged("IsSelected");
            }
        }

        public IRtdbRow Row
        {
            get { return this.row; }
        }

        public string Description
        {
            get { return this.description; }
        }
    }
}
