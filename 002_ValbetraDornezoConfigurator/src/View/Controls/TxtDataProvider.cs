/*
 * Data provider that completes each query synchronously with the Input_PC_Tool resource string,
 * passing any exception raised while reading it to OnQueryFinished as the error.
 */
using System;
using System.Windows.Data;
using Valbetra.Dornezo.Configurator.Properties;

namespace Valbetra.Dornezo.Configurator.View.Controls
{
    public class TxtDataProvider : DataSourceProvider
    {
        public string Uri
        {
            get;
            set;
        }

        protected override void BeginQuery()
        {
            try
            {
                this.OnQueryFinished(Resources.Input_PC_Tool);
            }
            catch (Exception ex)
            {
                this.OnQueryFinished(null, ex, null, null);
            }
        }
    }
}
