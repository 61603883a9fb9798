/*
 * Moves keyboard focus to the attached control once it has loaded. It subscribes to Loaded on
 * attach and unsubscribes on detach.
 */
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Xaml.Interactivity;

namespace Calculator.Common.Helpers.Behaviors
{
    /// <summary>
    /// Behavior for focus on control.
    /// </summary>
    public class ControlFocusBehavior : Behavior<Control>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            if (AssociatedObject != null)
            {
                AssociatedObject.Loaded += AssociatedObject_Loaded;
            }
        }

        /// <summary>
        /// Focus on control.
        /// </summary>
        private void AssociatedObject_Loaded(object? sender, RoutedEventArgs e)
        {
            AssociatedObject?.Focus(NavigationMethod.Unspecified);
        }

        protected override void OnDetaching()
        {
            if (AssociatedObject != null)
            {
                // Unsubscribing stops the control from calling back into a detached behavior and
                // from holding a reference to it.
                AssociatedObject.Loaded -= AssociatedObject_Loaded;
            }
            base.OnDetaching();
        }
    }
}
