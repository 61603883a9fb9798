// Stand-in for the Eremex toolbars and menus (Eremex.Avalonia.Controls, not served here): Avalonia's Menu,
// MenuItem and ContextMenu under the Eremex names.
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;

namespace Eremex.AvaloniaUI.Controls.Bars
{
    public enum ToolbarDockType { Top, Bottom, Left, Right }

    public enum ToolbarDisplayMode { Default, MainMenu, StatusBar }

    public class ToolbarManager : ContentControl
    {
        public static readonly AttachedProperty<PopupMenu?> ContextPopupProperty =
            AvaloniaProperty.RegisterAttached<ToolbarManager, Control, PopupMenu?>("ContextPopup");

        static ToolbarManager() =>
            ContextPopupProperty.Changed.AddClassHandler<Control>((control, e) => control.ContextMenu = e.NewValue as PopupMenu);

        protected override Type StyleKeyOverride => typeof(ContentControl);

        public bool IsWindowManager { get; set; }

        public static PopupMenu? GetContextPopup(Control element) => element.GetValue(ContextPopupProperty);

        public static void SetContextPopup(Control element, PopupMenu? value) => element.SetValue(ContextPopupProperty, value);
    }

    public class ToolbarContainerControl : ContentControl
    {
        protected override Type StyleKeyOverride => typeof(ContentControl);

        /// <summary>
        /// This stub only stores DockType and does not use it to place the content. The Eremex
        /// container docks its toolbars to the named side.
        /// </summary>
        public ToolbarDockType DockType { get; set; }
    }

    public class Toolbar : Menu
    {
        protected override Type StyleKeyOverride => typeof(Menu);

        public string? ToolbarName { get; set; }

        public ToolbarDisplayMode DisplayMode { get; set; }
    }

    public class ToolbarButtonItem : MenuItem
    {
        protected override Type StyleKeyOverride => typeof(MenuItem);

        public IImage? Glyph { get => (Icon as Image)?.Source; set => Icon = new Image { Source = value, Width = 16, Height = 16 }; }

        public bool ShowSeparator { get; set; }
    }

    public class ToolbarMenuItem : ToolbarButtonItem
    {
        public string? Category { get; set; }
    }

    public class PopupMenu : ContextMenu
    {
        protected override Type StyleKeyOverride => typeof(ContextMenu);
    }
}
