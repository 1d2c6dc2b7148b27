// Stand-in for the ComponentOne WPF assembly attributes: maps the XAML namespace URI that the
// configurator's XAML files use (xmlns:c1="http://schemas.componentone.com/winfx/2006/xaml") to
// the stand-in namespaces.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.componentone.com/winfx/2006/xaml", "C1.WPF")]
[assembly: XmlnsDefinition("http://schemas.componentone.com/winfx/2006/xaml", "C1.WPF.C1Chart")]
