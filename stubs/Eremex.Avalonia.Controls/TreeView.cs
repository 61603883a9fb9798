// Stand-in for the Eremex tree view and its search panel (Eremex.Avalonia.Controls, not served here):
// an Avalonia ListBox of the items, filtered by the text of the search panel on the field DataFieldName.
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Layout;
using Eremex.AvaloniaUI.Controls.DataControl.Visuals;

namespace Eremex.AvaloniaUI.Controls.DataControl.Visuals
{
    public class SearchPanel : TemplatedControl
    {
        public static readonly StyledProperty<string?> SearchTextProperty =
            AvaloniaProperty.Register<SearchPanel, string?>(nameof(SearchText), defaultBindingMode: BindingMode.TwoWay);

        /// <summary>
        /// This stub does not read SearchDelay. The tree list refilters at once on each change of
        /// SearchText, with no delay.
        /// </summary>
        public static readonly StyledProperty<int> SearchDelayProperty = AvaloniaProperty.Register<SearchPanel, int>(nameof(SearchDelay));

        public static readonly StyledProperty<bool> ShowCloseButtonProperty = AvaloniaProperty.Register<SearchPanel, bool>(nameof(ShowCloseButton));

        public static readonly StyledProperty<HorizontalAlignment> HorizontalContentAlignmentProperty =
            ContentControl.HorizontalContentAlignmentProperty.AddOwner<SearchPanel>();

        public SearchPanel() => CloseCommand = new ClearCommand(this);

        public HorizontalAlignment HorizontalContentAlignment
        {
            get => GetValue(HorizontalContentAlignmentProperty);
            set => SetValue(HorizontalContentAlignmentProperty, value);
        }

        public string? SearchText { get => GetValue(SearchTextProperty); set => SetValue(SearchTextProperty, value); }

        public int SearchDelay { get => GetValue(SearchDelayProperty); set => SetValue(SearchDelayProperty, value); }

        public bool ShowCloseButton { get => GetValue(ShowCloseButtonProperty); set => SetValue(ShowCloseButtonProperty, value); }

        public ICommand CloseCommand { get; }

        private sealed class ClearCommand(SearchPanel panel) : ICommand
        {
            public event EventHandler? CanExecuteChanged { add { } remove { } }

            public bool CanExecute(object? parameter) => true;

            public void Execute(object? parameter) => panel.SearchText = null;
        }
    }

    /// <summary>Gives its child a minimal width.</summary>
    public class MinWidthDecorator : Decorator
    {
        public double ChildMinWidth { get; set; }

        protected override Size MeasureOverride(Size availableSize)
        {
            if (Child is not null)
            {
                Child.MinWidth = ChildMinWidth;
            }
            return base.MeasureOverride(availableSize);
        }
    }
}

namespace Eremex.AvaloniaUI.Controls.TreeList
{
    public enum SearchPanelDisplayMode { Default, Never, Always }

    /// <summary>
    /// This stub shows the items as one flat ListBox and never shows child nodes. It only stores
    /// RowLevelIndent, ShowRootIndent, AutoExpandAllNodes and ShowExpandButtons, unlike the Eremex
    /// tree view, which lays out a hierarchy.
    /// </summary>
    public class TreeViewControl : DockPanel
    {
        public static readonly StyledProperty<IEnumerable?> ItemsSourceProperty =
            AvaloniaProperty.Register<TreeViewControl, IEnumerable?>(nameof(ItemsSource));

        public static readonly StyledProperty<object?> FocusedItemProperty =
            AvaloniaProperty.Register<TreeViewControl, object?>(nameof(FocusedItem), defaultBindingMode: BindingMode.TwoWay);

        private readonly SearchPanel searchPanel = new() { IsVisible = false };
        private readonly ListBox list = new();
        private bool refreshing;

        public TreeViewControl()
        {
            SetDock(searchPanel, Dock.Top);
            Children.Add(searchPanel);
            Children.Add(list);
            searchPanel.PropertyChanged += (_, e) =>
            {
                if (e.Property == SearchPanel.SearchTextProperty)
                {
                    Refresh();
                }
            };
            list.SelectionChanged += (_, _) =>
            {
                if (!refreshing)
                {
                    FocusedItem = list.SelectedItem;
                }
            };
        }

        public IEnumerable? ItemsSource { get => GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }

        public object? FocusedItem { get => GetValue(FocusedItemProperty); set => SetValue(FocusedItemProperty, value); }

        public string? DataFieldName { get; set; }

        public SearchPanelDisplayMode SearchPanelDisplayMode
        {
            get => searchPanel.IsVisible ? SearchPanelDisplayMode.Always : SearchPanelDisplayMode.Never;
            set => searchPanel.IsVisible = value == SearchPanelDisplayMode.Always;
        }

        public double RowLevelIndent { get; set; }
        public bool ShowRootIndent { get; set; }
        public bool AutoExpandAllNodes { get; set; }
        public bool ShowExpandButtons { get; set; }

        protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
        {
            base.OnPropertyChanged(change);
            if (change.Property == ItemsSourceProperty)
            {
                if (change.OldValue is INotifyCollectionChanged oldItems)
                {
                    oldItems.CollectionChanged -= OnItemsChanged;
                }
                if (change.NewValue is INotifyCollectionChanged newItems)
                {
                    newItems.CollectionChanged += OnItemsChanged;
                }
                Refresh();
            }
            else if (change.Property == FocusedItemProperty)
            {
                list.SelectedItem = FocusedItem;
            }
        }

        private void OnItemsChanged(object? sender, NotifyCollectionChangedEventArgs e) => Refresh();

        private void Refresh()
        {
            if (list.DisplayMemberBinding is null && DataFieldName is not null)
            {
                list.DisplayMemberBinding = new Binding(DataFieldName);
            }
            refreshing = true;
            list.ItemsSource = ItemsSource?.Cast<object>().Where(Matches).ToList();
            list.SelectedItem = FocusedItem;
            refreshing = false;
        }

        private bool Matches(object item) =>
            string.IsNullOrEmpty(searchPanel.SearchText) ||
            (DataFieldName is null ? item : item.GetType().GetProperty(DataFieldName)?.GetValue(item))?.ToString()?
                .Contains(searchPanel.SearchText, StringComparison.OrdinalIgnoreCase) == true;
    }
}
