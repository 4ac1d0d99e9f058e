// Stand-in for Telerik UI for WPF: the base of Telerik's event arguments.
using System.Windows;

namespace Telerik.Windows;

public class RadRoutedEventArgs : RoutedEventArgs
{
}
