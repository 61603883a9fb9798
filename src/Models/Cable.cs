/*
 * Observable cable entry: a name and the resistivity that devices multiply by line length.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace Calculator.Models;

public partial class Cable : ObservableObject
{
    [ObservableProperty]
    private string name = default!;
    [ObservableProperty]
    private double resistivity = default!;
}
