/*
 * Exposes one bindable text value for the ServiceInfo window.
 */
namespace BelnoZo.Presentation.WPF
{
	/// <summary>
	/// Classe ViewModel de la fenêtre <see cref="ServiceInfo"/>.
	/// </summary>
    public class ServiceInfoViewModel : ViewModel
	{
        private string textString;
        public string TextString
        {
            get
            {
                return this.textString;
            }

            set
            {
                this.textString = value;
                // Raised on every assignment so the bound text updates; SetTexte goes through this
                // same setter.
                this.onPropertyChanged("TextString");
            }
        }

        public void SetTexte(string text)
        {
            this.TextString = text;
        }
	}
}
