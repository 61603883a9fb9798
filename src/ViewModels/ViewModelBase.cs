/*
 * Empty base that gives view models property change notification through ObservableObject.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace Calculator.ViewModels;

public abstract class ViewModelBase : ObservableObject
{
}
