// Stand-in for the Eremex data grid (Eremex.Avalonia.Controls, not served here): Avalonia's DataGrid with
// template columns. Every cell sees its item as `Row`; a column with only a FieldName gets a text or spin editor
// bound to that field. A user's edit of a cell's editor (typed, or picked from its open list) raises CellValueChanged.
using System;
using System.Globalization;
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.LogicalTree;
using Avalonia.VisualTree;
using Eremex.AvaloniaUI.Controls.Editors;

namespace Eremex.AvaloniaUI.Controls.DataGrid
{
    /// <summary>What a cell sees: the item of its row.</summary>
    public class GridCellData(object row)
    {
        public object Row { get; } = row;
    }

    public class DataGridCellEventArgsBase(GridColumn column) : EventArgs
    {
        public GridColumn Column { get; } = column;
    }

    public class DataGridControl : global::Avalonia.Controls.DataGrid
    {
        public static readonly StyledProperty<object?> FocusedItemProperty =
            AvaloniaProperty.Register<DataGridControl, object?>(nameof(FocusedItem), defaultBindingMode: BindingMode.TwoWay);

        public DataGridControl()
        {
            CanUserResizeColumns = true;
            HeadersVisibility = DataGridHeadersVisibility.Column;
            // A click into a cell's editor focuses its row's item, as a click on the row does.
            AddHandler(GotFocusEvent, (_, e) =>
            {
                if ((e.Source as Visual)?.FindAncestorOfType<DataGridRow>() is { DataContext: { } item })
                {
                    SelectedItem = item;
                }
            });
        }

        protected override Type StyleKeyOverride => typeof(global::Avalonia.Controls.DataGrid);

        public event EventHandler<DataGridCellEventArgsBase>? CellValueChanged;

        public object? FocusedItem { get => GetValue(FocusedItemProperty); set => SetValue(FocusedItemProperty, value); }

        /// <summary>
        /// This stub only stores ShowGroupPanel, AllowGrouping and
        /// AllowImmediateEditorValuePosting. No group panel appears and rows are never grouped,
        /// unlike the Eremex grid, which offers both when they are set.
        /// </summary>
        public bool ShowGroupPanel { get; set; }
        public bool AllowGrouping { get; set; }
        public bool AllowImmediateEditorValuePosting { get; set; }
        public bool AllowSorting { get => CanUserSortColumns; set => CanUserSortColumns = value; }

        internal void RaiseCellValueChanged(GridColumn column) => CellValueChanged?.Invoke(this, new DataGridCellEventArgsBase(column));

        protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
        {
            base.OnPropertyChanged(change);
            if (change.Property == FocusedItemProperty)
            {
                SelectedItem = FocusedItem;
            }
            else if (change.Property == SelectedItemProperty && SelectedItem is not null)
            {
                FocusedItem = SelectedItem;
            }
        }
    }

    public class GridColumn : DataGridTemplateColumn
    {
        private static readonly IValueConverter ToCellData =
            new FuncValueConverter<object?, GridCellData?>(row => row is null or GridCellData ? row as GridCellData : new GridCellData(row));

        public string? FieldName { get; set; }

        public bool ReadOnly { get; set; }

        public AvaloniaObject? EditorProperties { get; set; }

        protected override Control GenerateElement(DataGridCell cell, object dataItem)
        {
            var content = CellTemplate?.Build(dataItem) ?? DefaultEditor();
            content.Bind(StyledElement.DataContextProperty, new Binding("DataContext") { Source = cell, Converter = ToCellData });
            foreach (var editor in content.GetSelfAndLogicalDescendants().OfType<Control>())
            {
                editor.PropertyChanged += (_, e) =>
                {
                    // A value change counts as an edit only while the editor has keyboard focus or
                    // its drop-down is open. Values written by the binding when a row is built
                    // therefore do not raise CellValueChanged.
                    if (e.Property == BaseEditor.EditorValueProperty && (editor.IsKeyboardFocusWithin || editor is ComboBox { IsDropDownOpen: true }))
                    {
                        (OwningGrid as DataGridControl)?.RaiseCellValueChanged(this);
                    }
                };
            }
            return content;
        }

        private Control DefaultEditor()
        {
            var path = $"{nameof(GridCellData.Row)}.{FieldName}";
            if (ReadOnly)
            {
                return new TextBlock { [!TextBlock.TextProperty] = new Binding(path), VerticalAlignment = global::Avalonia.Layout.VerticalAlignment.Center, Margin = new Thickness(6, 0) };
            }
            Control editor = EditorProperties is SpinEditorProperties spin
                ? new SpinEditor { Minimum = spin.Minimum, Maximum = spin.Maximum, Increment = spin.Increment, FormatString = spin.DisplayFormatString?.Replace("{0:", "").TrimEnd('}') ?? string.Empty }
                : new TextEditor();
            editor.Bind(BaseEditor.EditorValueProperty, new Binding(path) { Mode = BindingMode.TwoWay });
            return editor;
        }
    }
}
