using System;
using System.Windows.Input;

namespace BelnoZo.Presentation.WPF
{
    /// <summary>
    /// Command that runs the action it is given; always executable (written for the build: the tree has none).
    /// </summary>
    public class RelayCommand : ICommand
    {
        private readonly Action<object> _actExecute;

        public RelayCommand(Action<object> pExecute)
        {
            _actExecute = pExecute ?? throw new ArgumentNullException(nameof(pExecute));
        }

        public event EventHandler CanExecuteChanged { add { } remove { } }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            _actExecute(parameter);
        }
    }
}
