// Stand-in for the Eremex data grid (Eremex.Avalonia.Controls, not served here): Avalonia's DataGrid with
// template columns. A column with a CellTemplate sees its item as `Row`; a column with only a FieldName
// gets a text or spin editor bound to that field. A user's edit raises CellValueChanged.
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Eremex.AvaloniaUI.Controls.Editors;

namespace Eremex.AvaloniaUI.Controls.DataGrid
{
    /// <summary>What a cell template sees: the item of its row.</summary>
    public class GridCellData(object row)
    {
        public object Row { get; } = row;
    }

    public class DataGridCellEventArgsBase(GridColumn column, object row) : EventArgs
    {
        public GridColumn Column { get; } = column;
        public object Row { get; } = row;
    }

    public class DataGridControl : global::Avalonia.Controls.DataGrid
    {
        public static readonly StyledProperty<object?> FocusedItemProperty =
            AvaloniaProperty.Register<DataGridControl, object?>(nameof(FocusedItem), defaultBindingMode: BindingMode.TwoWay);

        public DataGridControl()
        {
            CanUserResizeColumns = true;
            HeadersVisibility = DataGridHeadersVisibility.Column;
        }

        protected override Type StyleKeyOverride => typeof(global::Avalonia.Controls.DataGrid);

        public event EventHandler<DataGridCellEventArgsBase>? CellValueChanged;

        public object? FocusedItem { get => GetValue(FocusedItemProperty); set => SetValue(FocusedItemProperty, value); }

        public bool ShowGroupPanel { get; set; }
        public bool AllowGrouping { get; set; }
        public bool AllowImmediateEditorValuePosting { get; set; }
        public bool AllowSorting { get => CanUserSortColumns; set => CanUserSortColumns = value; }

        internal void RaiseCellValueChanged(GridColumn column, object row) => CellValueChanged?.Invoke(this, new DataGridCellEventArgsBase(column, row));

        protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
        {
            base.OnPropertyChanged(change);
            if (change.Property == FocusedItemProperty)
            {
                SelectedItem = FocusedItem;
            }
            else if (change.Property == SelectedItemProperty)
            {
                FocusedItem = SelectedItem;
            }
        }
    }

    public class GridColumn : DataGridTemplateColumn
    {
        public string? FieldName { get; set; }

        public AvaloniaObject? EditorProperties { get; set; }

        /// <summary>Items for a combo box cell (the column's editor then picks one of them).</summary>
        public System.Collections.IEnumerable? EditorItemsSource { get; set; }

        protected override Control GenerateElement(DataGridCell cell, object dataItem)
        {
            if (CellTemplate is not null)
            {
                var content = CellTemplate.Build(dataItem) ?? new TextBlock();
                content.DataContext = new GridCellData(dataItem);
                return content;
            }

            Control editor;
            AvaloniaProperty valueProperty;
            if (EditorProperties is SpinEditorProperties spin)
            {
                editor = new NumericUpDown { Minimum = spin.Minimum, Maximum = spin.Maximum, Increment = spin.Increment, FormatString = spin.DisplayFormatString?.Replace("{0:", "").TrimEnd('}') ?? string.Empty };
                valueProperty = NumericUpDown.ValueProperty;
            }
            else if (EditorItemsSource is not null)
            {
                editor = new ComboBox { ItemsSource = EditorItemsSource, DisplayMemberBinding = new Binding("Name") };
                valueProperty = SelectingItemsControl.SelectedItemProperty;
            }
            else
            {
                editor = new TextBox();
                valueProperty = TextBox.TextProperty;
            }
            editor.Bind(valueProperty, new Binding(FieldName) { Mode = BindingMode.TwoWay });
            editor.PropertyChanged += (_, e) =>
            {
                if (e.Property == valueProperty && editor.IsKeyboardFocusWithin && editor.DataContext is { } row)
                {
                    (OwningGrid as DataGridControl)?.RaiseCellValueChanged(this, row);
                }
            };
            return editor;
        }
    }
}
