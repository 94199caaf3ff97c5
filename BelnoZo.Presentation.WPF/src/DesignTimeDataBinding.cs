using System.Windows;
using System.ComponentModel;

namespace BelnoZo.Presentation.WPF
{
    /// <summary>
    /// Introduces a way to show a design time view for attached properties
    /// </summary>
    public class DesignTimeDataBinding
    {
        /// <summary>
        /// DataContext Advanced Dependency property
        /// </summary>
        public static readonly DependencyProperty DataContextProperty =
            DependencyProperty.RegisterAttached("DataContext", typeof(object), typeof(DesignTimeDataBinding),
            new PropertyMetadata(OnDataContextChanged));

        /// <summary>
        /// DataContext OnChanged Method
        /// </summary>
        /// <param name="d">The element</param>
        /// <param name="e">DependencyPropertyChangedEventArgs</param>
        static void OnDataContextChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            // Any change to the attached value is forwarded, but SetDataContext applies it only at
            // design time.
            SetDataContext(d, e.NewValue);
        }

        /// <summary>
        /// Sets the datacontext to a FrameworkElement when in design mode
        /// </summary>
        /// <param name="d">DependencyObject</param>
        /// <param name="value">Object to set</param>
        public static void SetDataContext(DependencyObject d, object value)
        {
            // Only a FrameworkElement has a DataContext, so other kinds of DependencyObject are
            // ignored.
            FrameworkElement obj = d as FrameworkElement;
            if (obj == null)
                return;

            // At runtime this has no effect, so the real DataContext set by the application is
            // never overwritten.
            if (DesignerProperties.GetIsInDesignMode(obj))
                obj.DataContext = value;
        }
    }
}
