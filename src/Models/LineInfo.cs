using CommunityToolkit.Mvvm.ComponentModel;

namespace Calculator.Models;

/// <summary>
/// Длина кабеля одного типа в ЦБ.
/// </summary>
public partial class LineInfo : ObservableObject
{
    [ObservableProperty]
    private Cable cable = default!;

    /// <summary>
    /// Plain value with no validation, unlike Device.LineLength.
    /// </summary>
    [ObservableProperty]
    private double lineLength;
}
