/*
 * Declares one delegate that takes a LogonItemViewModel and one shaped like a routed-event
 * handler.
 */
using System.Windows;

namespace BelnoZo.Presentation.WPF
{
  public delegate void EnterClicked(LogonItemViewModel objLogonItemVM);
}

namespace BelnoZo.Presentation.WPF.UserControls
{
  public delegate void CloseButonClickEventHandler(object sender, RoutedEventArgs e);
}
