// Stand-in for ComponentOne's C1.WPF.C1SplitButton: a plain WPF button. The configurator sets
// only its name in XAML and handles its Click event.
using System.Windows.Controls;

namespace C1.WPF
{
    public class C1SplitButton : Button
    {
    }
}
