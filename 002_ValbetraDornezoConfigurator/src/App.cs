using System.Windows;

namespace Valbetra.Dornezo.Configurator
{
    /// <summary>
    /// The WPF application Program.Main runs. AppName is the assembly name the pack URIs use;
    /// UserFolder is the program's folder under the roaming application data.
    /// </summary>
    public class App : Application
    {
        public static string AppName => typeof(App).Assembly.GetName().Name;

        public static string UserFolder => AppName;
    }
}
