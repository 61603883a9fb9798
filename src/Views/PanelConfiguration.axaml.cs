/*
 * Code-behind for the device configuration view that adds three fixed-width columns to DevicesGrid
 * after the XAML has been loaded. The header and cell builders come from the other part of this
 * partial class, as well as from templates stored in the view's resources.
 */
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Calculator.Models;
using Calculator.ViewModels;
using CommunityToolkit.Mvvm.Input;
using Eremex.AvaloniaUI.Controls.DataGrid;

namespace Calculator.Views;

public partial class PanelConfiguration : UserControl
{
    public PanelConfiguration() =>
        InitializeComponent();

    /// <summary>
    /// Столбцы токов и падения напряжения, собранные в коде.
    /// </summary>
    protected override void OnInitialized()
    {
        // Calling the base first lets the XAML-declared resources and grid exist before the
        // columns are appended.
        base.OnInitialized();
        // The template ignores its arguments and builds a new grid for each cell, which takes its
        // values from the cell's DataContext.
        DevicesGrid.Columns.Add(new GridColumn
        {
            Header = BuildConsumptionHeader(),
            Width = new DataGridLength(240),
            CellTemplate = new FuncDataTemplate<object>((_, _) => BuildConsumptionCell())
        });
        // This column pairs a header built in code with a cell template looked up in resources by
        // key.
        DevicesGrid.Columns.Add(new GridColumn
        {
            Header = BuildConsumptionPanelHeader(),
            Width = new DataGridLength(240),
            CellTemplate = (IDataTemplate)Resources["ConsumptionCellTemplate"]!
        });
        // The header is an empty string because HeaderTemplate draws the visible header.
        DevicesGrid.Columns.Add(new GridColumn
        {
            Header = string.Empty,
            Width = new DataGridLength(180),
            HeaderTemplate = (IDataTemplate)Resources["ConsumptionHeaderTemplate"]!,
            CellTemplate = new FuncDataTemplate<object>((_, _) => BuildVoltageRow())
        });
    }
}
