/*
 * Attaches an ICommand and a parameter to buttons and selectors, and runs the command on Click or
 * when a selection is made. Setting Command stores a holder in a static dictionary under a key
 * built from the element's Name, its DataContext hash and its own hash, then hooks the event.
 * Setting CommandParameter later updates the holder stored under the same key. On execution the
 * key is built again from the sender, so a DataContext whose hash differs from the one seen at
 * registration finds no holder and an exception is thrown.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace BelnoZo.Presentation.WPF.CommandBehaviours
{
  public static class CommandService
  {
    /// <summary>
    /// Holds the parameter in a settable property so it can be filled in after the command has been
    /// registered.
    /// </summary>
    class CommandHolder
    {
      public ICommand RelayCommand { get; set; }
      public object RelayCommandParameter { get; set; }
    }
    /// <summary>
    /// Entries are keyed by element Name, DataContext hash and element hash and are never removed.
    /// </summary>
    private static readonly Dictionary<string, CommandHolder> _commandRepository = new Dictionary<string, CommandHolder>();
   
    public static readonly DependencyProperty CommandParameterProperty = DependencyProperty.RegisterAttached("CommandParameter", typeof(object), typeof(CommandService), new PropertyMetadata(new PropertyChangedCallback(OnCommandParameterChanged)));

    public static object GetCommandParameter(DependencyObject d)
    {
      return d.GetValue(CommandParameterProperty);
    }

    public static void SetCommandParameter(DependencyObject d, object value)
    {
      d.SetValue(CommandParameterProperty, value);
    }


    /// <summary>
    /// Only updates a holder that already exists and never creates one, so a null value, a null
    /// DataContext, or a parameter change before Command is registered leaves the stored parameter
    /// untouched.
    /// </summary>
    private static void OnCommandParameterChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      if ((d as FrameworkElement).DataContext == null)
      {
        return;
      }
      
      if (e.NewValue != null)
      {
        int intDataContextCode = (d as FrameworkElement).DataContext.GetHashCode() ;
        // For example, Name "ok" with DataContext hash 123 and element hash 456 gives
        // "ok-123-456". This format must match OnCommandChanged and ExecuteCommand exactly.
        string strKey = (d as FrameworkElement).Name + "-" + intDataContextCode + "-" + d.GetHashCode();

        if (_commandRepository.ContainsKey(strKey))
        {
          CommandHolder objCommand = _commandRepository[strKey];
          if (objCommand != null)
          {
            objCommand.RelayCommandParameter = e.NewValue;
          }
        }
      }
    }

    public static readonly DependencyProperty CommandProperty = DependencyProperty.RegisterAttached("Command", typeof(ICommand), typeof(CommandService), new PropertyMetadata(new PropertyChangedCallback(OnCommandChanged)));

    public static ICommand GetCommand(DependencyObject d)
    {
      return (ICommand)d.GetValue(CommandProperty);
    }

    public static void SetCommand(DependencyObject d, ICommand value)
    {
      d.SetValue(CommandProperty, value);
    }

    /// <summary>
    /// The holder takes whatever CommandParameter value the element has at this moment.
    /// </summary>
    private static void OnCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      CommandHolder objCommand = new CommandHolder()
                   {
                     RelayCommandParameter = GetCommandParameter(d),
                     RelayCommand = e.NewValue as ICommand
                   };

      // Elements that are not FrameworkElements, or that have no DataContext yet, are not
      // registered, and their event is not hooked.
      if (d is FrameworkElement)
      {
        if ((d as FrameworkElement).DataContext == null)
        {
          return;
        }

        // At the time of this event handler's invocation FrameworkElement does not have "CommandParameter" attached property attached.
        // So the CommandParameter associated with this particular Button or Selector has to be fetched later
        int intDataContextCode = (d as FrameworkElement).DataContext.GetHashCode();
        string strKey = (d as FrameworkElement).Name + "-" + intDataContextCode + "-" + d.GetHashCode();

        // Indexer assignment replaces any earlier holder with the same key instead of throwing on
        // a duplicate.
        _commandRepository[strKey] = objCommand;
        // Removing the handler before adding it keeps one subscription when Command is set more
        // than once.
        if (d is Button)
        {
          (d as Button).Click -= Execute_ClickCommand;
          (d as Button).Click += Execute_ClickCommand;

        }

        if (d is System.Windows.Controls.Primitives.Selector)
        {
          (d as System.Windows.Controls.Primitives.Selector).SelectionChanged -= Execute_SelectionChanged;
          (d as System.Windows.Controls.Primitives.Selector).SelectionChanged += Execute_SelectionChanged;
        }
      }
    }

    private static void Execute_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
    {
      // SelectedIndex is -1 when the selection is cleared, and that change does not run the
      // command.
      if ((sender as System.Windows.Controls.Primitives.Selector).SelectedIndex != -1)
      {
        ExecuteCommand(sender as System.Windows.DependencyObject);
      }
    }

    private static void Execute_ClickCommand(object sender, RoutedEventArgs e)
    {
      ExecuteCommand(sender as System.Windows.DependencyObject);
    }

    /// <summary>
    /// Rebuilds the registration key from the sender's current state. A null DataContext throws
    /// before the lookup, and a key with no holder throws the generic exception.
    /// </summary>
    private static void ExecuteCommand(System.Windows.DependencyObject dependencyObject)
    {
      int intDataContextCode = (dependencyObject as FrameworkElement).DataContext.GetHashCode();
      string key = (dependencyObject as FrameworkElement).Name + "-" + intDataContextCode + "-" + dependencyObject.GetHashCode();

      CommandHolder objCommand ;
      if (_commandRepository.TryGetValue(key, out objCommand))
      {
        // Execute is called without consulting CanExecute.
        objCommand.RelayCommand.Execute(objCommand.RelayCommandParameter);
      }
      else
      {
        throw new Exception("No Command is provided to execute");
      }
    }
  }
}
