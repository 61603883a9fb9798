/*
 * Builds, in code, a voltage row of two right-aligned text editors in a two-column grid, each
 * bound to a Row value and to the first error message for that value. Left clicks on the control
 * ask the app to bring this view's type to the top.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Media.Immutable;
using Eremex.AvaloniaUI.Controls.Editors;

namespace Calculator.Views;

public partial class PanelConfiguration : UserControl
{
    protected override void OnPointerPressed(PointerPressedEventArgs e)
    {
        base.OnPointerPressed(e);

        // Only left-button presses raise the view, and every press still gets the base handling
        // first.
        if (e.GetCurrentPoint(this).Properties.IsLeftButtonPressed  )
            AvaloniaApp.setViewOnTop(this.GetType());
    }

    private static Control BuildVoltageRow()
    {
        var grid = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("*,*"),
            Margin = new Thickness(10, 0, 10, 0)
        };

        grid.Children.Add(CreateVoltageEditor("Row.Voltage", "Row.PropertyErrors[Voltage][0]", 0));
        grid.Children.Add(CreateVoltageEditor("Row.VoltageAlarm", "Row.PropertyErrors[VoltageAlarm][0]", 1));

        return grid;
    }

    private static TextEditor CreateVoltageEditor(string valuePath, string errorPath, int column)
    {
        var editor = new TextEditor
        {
            Background = new ImmutableSolidColorBrush(0x00FFFFFFu),
            BorderBrush = new ImmutableSolidColorBrush(0x00FFFFFFu),
            VerticalAlignment = VerticalAlignment.Center,
            HorizontalAlignment = HorizontalAlignment.Right
        };

        // Column 0 is the grid default, so only later columns need the attached property set.
        if (column != 0)
            Grid.SetColumn(editor, column);

        // Pushes each edit to the row as it happens, so validation errors update while typing.
        editor.Bind(BaseEditor.EditorValueProperty, new Binding(valuePath)
        {
            Mode = BindingMode.TwoWay,
            UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
        });

        editor.Bind(BaseEditor.ErrorTextProperty, new Binding(errorPath)
        {
            UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
        });

        return editor;
    }
}
