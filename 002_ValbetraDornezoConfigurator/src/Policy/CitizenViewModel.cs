/*
 * Base view model for citizens: each instance starts not free, registers itself with the
 * IPoliceman resolved from InstanceManager.Container as it is built, and changes IsFree only
 * through Arrest and Release, which raise change notifications.
 */
using GalaSoft.MvvmLight;
using Unity;
using Valbetra.Dornezo.Core;
using Valbetra.Dornezo.Configurator.ViewModels;

namespace Valbetra.Dornezo.Configurator.Policy
{
    public abstract class CitizenViewModel : ViewModelLocal, ICitizen
    {
        private bool _isBusy;
        private bool _isFree;

        protected CitizenViewModel(CitizenId id)
        {
            this._isFree = false;

            this.Id = id;
            // This runs in the base constructor, before any derived constructor body, with Id
            // already assigned so Register can read it.
            InstanceManager.Container.Resolve<IPoliceman>().Register(this);
        }

        #region ICitizen implementation
        public virtual void Arrest()
        {
            this.IsFree = false;
        }

        public virtual void Release()
        {
            this.IsFree = true;
        }

        public virtual bool IsFree
        {
            get { return this._isFree; }
            private set
            {
                this._isFree = value;
                RaisePropertyChanged("IsFree");
            }
        }

        public bool IsBusy
        {
            get { return this._isBusy; }
            set
            {
                this._isBusy = value;
                RaisePropertyChanged("IsBusy");
            }
        }

        public CitizenId Id { get; }
        #endregion // Icitizen implementation
    }
}
