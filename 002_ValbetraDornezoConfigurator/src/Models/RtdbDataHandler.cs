/*
 * A base for handlers that subscribe to RTDB rows and pass their changes on as a parameterless
 * Changed event. Subclasses cache row data in OnChanged and return it from GetValue, which backs
 * Value.
 */
using System;
using Valbetra.Dornezo.Rtdb;

namespace Valbetra.Dornezo.Configurator.Models
{
    public abstract class RtdbDataHandler : IRtdbDataHandler
    {
        protected abstract object GetValue();

        protected RtdbDataHandler(params IRtdbRow[] rows)
        {
            // A handler built with several rows raises Changed when any one of them changes.
            foreach (var row in rows)
                row.Changed += OnChanged;
        }

        public event Action Changed;

        public object Value => this.GetValue();

        /// <summary>
        /// Overrides update their cached value before calling this, so listeners read the new
        /// value.
        /// </summary>
        protected virtual void OnChanged(IRtdbRow sender)
        {
            RaiseChanged();
        }

        private void RaiseChanged()
        {
            var handler = this.Changed;
            if(handler != null)
                handler();
        }
    }
}
