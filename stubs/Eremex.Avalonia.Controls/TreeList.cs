// Stand-in for the Eremex tree list (Eremex.Avalonia.Controls, not served here): Avalonia's TreeView with
// several items selectable, FocusedItem, and the drag events of the Eremex control raised around Avalonia's drag and drop.
using System;
using System.Collections.Generic;
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.VisualTree;

namespace Eremex.AvaloniaUI.Controls.TreeList
{
    /// <summary>A node of the tree: the item that it shows.</summary>
    public class TreeListNode(object? content)
    {
        public object? Content { get; } = content;
    }

    public class TreeListStartDragEventArgs(IReadOnlyList<TreeListNode> nodes) : EventArgs
    {
        public IReadOnlyList<TreeListNode> Nodes { get; } = nodes;
        public DragDropEffects Effects { get; set; } = DragDropEffects.Move;
        public bool Handled { get; set; }
    }

    public class TreeListDragEventArgs(TreeListNode? targetNode) : EventArgs
    {
        public TreeListNode? TargetNode { get; } = targetNode;
        public DragDropEffects Effects { get; set; } = DragDropEffects.Move;
    }

    public class TreeListCompleteDragDropEventArgs : EventArgs
    {
        public bool Handled { get; set; }
    }

    public class TreeListControl : TreeView
    {
        public static readonly StyledProperty<object?> FocusedItemProperty =
            AvaloniaProperty.Register<TreeListControl, object?>(nameof(FocusedItem), defaultBindingMode: BindingMode.TwoWay);

        private const string DragFormat = "TreeListNodes";
        private Point? pressedAt;

        public TreeListControl()
        {
            SelectionMode = SelectionMode.Multiple;
            DragDrop.SetAllowDrop(this, true);
            AddHandler(PointerPressedEvent, (_, e) => pressedAt = e.GetCurrentPoint(this).Properties.IsLeftButtonPressed ? e.GetPosition(this) : null, RoutingStrategies.Tunnel);
            AddHandler(PointerReleasedEvent, (_, _) => pressedAt = null, RoutingStrategies.Tunnel);
            AddHandler(PointerMovedEvent, OnPointerMovedForDrag, RoutingStrategies.Tunnel);
            AddHandler(DragDrop.DragOverEvent, (_, e) => e.DragEffects = RaiseDrag(DragOver, e));
            AddHandler(DragDrop.DropEvent, (_, e) => e.DragEffects = RaiseDrag(Drop, e));
            ContainerPrepared += (_, e) => ((TreeViewItem)e.Container).IsExpanded |= AutoExpandAllNodes;
        }

        protected override Type StyleKeyOverride => typeof(TreeView);

        public event EventHandler<TreeListStartDragEventArgs>? StartDrag;
        public event EventHandler<TreeListDragEventArgs>? DragOver;
        public event EventHandler<TreeListDragEventArgs>? Drop;
        public event EventHandler<TreeListCompleteDragDropEventArgs>? CompleteDragDrop;

        public object? FocusedItem { get => GetValue(FocusedItemProperty); set => SetValue(FocusedItemProperty, value); }

        public bool AutoExpandAllNodes { get; set; }

        /// <summary>Starts dragging the selected items: raises StartDrag, and unless it is cancelled, DragDrop.DoDragDrop.</summary>
        private async void BeginDrag(PointerEventArgs pointer)
        {
            var args = new TreeListStartDragEventArgs(SelectedItems.Cast<object>().Select(item => new TreeListNode(item)).ToList());
            StartDrag?.Invoke(this, args);
            if (args.Handled && args.Effects == DragDropEffects.None)
            {
                return;
            }
            var data = new DataObject();
            data.Set(DragFormat, args.Nodes);
            await DragDrop.DoDragDrop(pointer, data, args.Effects);
            CompleteDragDrop?.Invoke(this, new TreeListCompleteDragDropEventArgs());
        }

        protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
        {
            base.OnPropertyChanged(change);
            if (change.Property == FocusedItemProperty && !SelectedItems.Contains(FocusedItem!))
            {
                SelectedItem = FocusedItem;
            }
            else if (change.Property == SelectedItemProperty && SelectedItem is not null)
            {
                FocusedItem = SelectedItem;
            }
        }

        private void OnPointerMovedForDrag(object? sender, PointerEventArgs e)
        {
            if (pressedAt is not { } start || !e.GetCurrentPoint(this).Properties.IsLeftButtonPressed)
            {
                return;
            }
            var delta = e.GetPosition(this) - start;
            if (Math.Abs(delta.X) + Math.Abs(delta.Y) > 6 && SelectedItems.Count > 0)
            {
                pressedAt = null;
                BeginDrag(e);
            }
        }

        private DragDropEffects RaiseDrag(EventHandler<TreeListDragEventArgs>? handler, DragEventArgs e)
        {
            var item = (e.Source as Visual)?.FindAncestorOfType<TreeViewItem>(includeSelf: true);
            var args = new TreeListDragEventArgs(item is null ? null : new TreeListNode(item.DataContext));
            handler?.Invoke(this, args);
            e.Handled = true;
            return args.Effects;
        }
    }
}
