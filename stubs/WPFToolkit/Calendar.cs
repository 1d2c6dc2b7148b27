// Stand-in for the WPF Toolkit's Microsoft.Windows.Controls.Calendar: the calendar that WPF 4
// ships (System.Windows.Controls.Calendar, with SelectedDate) under the toolkit's name. It keeps
// the WPF calendar's look, since the default style key is inherited.
namespace Microsoft.Windows.Controls
{
    public class Calendar : System.Windows.Controls.Calendar
    {
    }
}
