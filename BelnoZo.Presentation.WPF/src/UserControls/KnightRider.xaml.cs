/*
 * User control that creates its own KnightRiderViewModel and sets it as DataContext before
 * InitializeComponent. The public ClearMessage method and the close button both forward to that
 * view model's ClearMessage.
 */
using System.Windows;
using System.Windows.Controls;
using Logging;

namespace BelnoZo.Presentation.WPF.UserControls
{
  public partial class KnightRider : UserControl
  {
    private KnightRiderViewModel _vwmKnightRider;

    public KnightRider() 
    {
      _vwmKnightRider = new KnightRiderViewModel();
      this.DataContext = _vwmKnightRider;
      InitializeComponent();
    }

    public void ClearMessage()
    {
      _vwmKnightRider.ClearMessage();
    }
    
    // ------------------------- Click events
    private void btnClose_Click(object sender, RoutedEventArgs e)
    {
      _vwmKnightRider.ClearMessage();
    }
  }
}
