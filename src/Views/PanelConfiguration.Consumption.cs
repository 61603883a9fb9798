/*
 * Builds, in code, the header and cell controls for the consumption columns of the device grid.
 * Each header is a two-row grid: a title spanning three columns over the "Norm", "Alarm" and
 * "ShortCircuit" labels, with every label's text pulled from resources by key. The cell is a
 * matching three-column grid of right-aligned values bound to the row's device item. The header's
 * column order and the cell's column order must stay aligned, or values sit under the wrong label.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Media;
using Calculator.Common.Converters;
using Eremex.AvaloniaUI.Controls;

namespace Calculator.Views;

public partial class PanelConfiguration : UserControl
{
    private static Grid BuildConsumptionHeader()
    {
        return BuildThresholdHeader("Consumption");
    }

    private static Grid BuildConsumptionCell()
    {
        var grid = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("*,*,*"),
            Margin = new Thickness(10, 0, 10, 0)
        };

        // Columns 0, 1 and 2 line up with the Norm, Alarm and ShortCircuit labels; only the third
        // value passes through NumericConverter, and the other two use default string conversion.
        grid.Children.Add(CreateValueText("Row.DeviceItem.Consumption", 0, null));
        grid.Children.Add(CreateValueText("Row.DeviceItem.ConsumptionAlarm", 1, null));
        grid.Children.Add(CreateValueText("Row.DeviceItem.ConsumptionFaultProtection", 2, new NumericConverter()));

        return grid;
    }

    private static Grid BuildConsumptionPanelHeader()
    {
        return BuildThresholdHeader("ConsumptionPanel");
    }

    /// <summary>
    /// Both consumption headers share this layout and differ only in the title's resource key.
    /// </summary>
    private static Grid BuildThresholdHeader(string titleKey)
    {
        var grid = new Grid
        {
            RowDefinitions = new RowDefinitions("*,*"),
            ColumnDefinitions = new ColumnDefinitions("*,*,*"),
            HorizontalAlignment = HorizontalAlignment.Center,
            VerticalAlignment = VerticalAlignment.Center
        };

        var title = CreateHeaderText(titleKey);
        Grid.SetRow(title, 0);
        // Spanning all three columns lets the centred title sit over the three sub-labels below
        // it.
        Grid.SetColumnSpan(title, 3);
        grid.Children.Add(title);

        var norm = CreateHeaderText("Norm");
        Grid.SetRow(norm, 1);
        Grid.SetColumn(norm, 0);
        grid.Children.Add(norm);

        var alarm = CreateHeaderText("Alarm");
        Grid.SetRow(alarm, 1);
        Grid.SetColumn(alarm, 1);
        grid.Children.Add(alarm);

        var shortCircuit = CreateHeaderText("ShortCircuit");
        Grid.SetRow(shortCircuit, 1);
        Grid.SetColumn(shortCircuit, 2);
        grid.Children.Add(shortCircuit);

        return grid;
    }

    private static TextBlock CreateHeaderText(string resourceKey)
    {
        var text = new TextBlock
        {
            TextWrapping = TextWrapping.Wrap,
            FontWeight = FontWeight.SemiBold,
            VerticalAlignment = VerticalAlignment.Center,
            HorizontalAlignment = HorizontalAlignment.Center
        };
        // Binding to the resource observable keeps the text in step with the resource, so it
        // changes whenever the value behind the key changes.
        text.Bind(TextBlock.TextProperty, text.GetResourceObservable(resourceKey));
        return text;
    }

    private static TextBlock CreateValueText(string path, int column, IValueConverter? converter)
    {
        var text = new TextBlock
        {
            TextAlignment = TextAlignment.Right,
            VerticalAlignment = VerticalAlignment.Center,
            HorizontalAlignment = HorizontalAlignment.Right
        };
        Grid.SetColumn(text, column);
        // The path resolves against the TextBlock's inherited DataContext, so it only finds values
        // when the row object exposes a Row.DeviceItem chain.
        text.Bind(TextBlock.TextProperty, new Binding(path) { Converter = converter });
        return text;
    }
}
