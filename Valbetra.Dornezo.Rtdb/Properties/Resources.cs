using System.Globalization;
using System.Resources;

namespace Valbetra.Dornezo.Rtdb.Properties
{
    /// <summary>
    /// The library's texts: a short description of each parameter, keyed by its name.
    /// </summary>
    public class Resources
    {
        private static ResourceManager resourceMan;

        internal Resources()
        {
        }

        public static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new ResourceManager("Valbetra.Dornezo.Rtdb.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        public static CultureInfo Culture { get; set; }
    }
}
