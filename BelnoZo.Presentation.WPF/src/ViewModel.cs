using System.ComponentModel;

namespace BelnoZo.Presentation.WPF
{
    /// <summary>
    /// Base of the WPF view models (written for the build: the tree has none): raises PropertyChanged for the
    /// bindings.
    /// </summary>
    public class ViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void onPropertyChanged(string pPropertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(pPropertyName));
        }
    }
}
