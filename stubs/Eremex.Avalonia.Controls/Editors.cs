// Stand-in for the Eremex editors (Eremex.Avalonia.Controls, not served here): thin subclasses of Avalonia's
// TextBox, NumericUpDown, ComboBox and ListBox that keep the Eremex EditorValue in step with the control's own value.
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using Avalonia;
using Avalonia.Collections;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Styling;
using Eremex.AvaloniaUI.Controls.Common;

namespace Eremex.AvaloniaUI.Controls.Editors
{
    public enum PostMode { Immediate, Delayed }

    public enum ButtonPosition { None, EditBox, Buttons }

    /// <summary>The properties that every editor shares.</summary>
    public class BaseEditor
    {
        public static readonly AttachedProperty<object?> EditorValueProperty =
            AvaloniaProperty.RegisterAttached<BaseEditor, Control, object?>("EditorValue", defaultBindingMode: BindingMode.TwoWay);

        public static readonly AttachedProperty<string?> ErrorTextProperty =
            AvaloniaProperty.RegisterAttached<BaseEditor, Control, string?>("ErrorText");

        internal static void ShowError(Control editor, string? error) =>
            DataValidationErrors.SetErrors(editor, string.IsNullOrEmpty(error) ? null : new object[] { error });

        /// <summary>Keeps a selector's EditorValue and its selected item in step.</summary>
        internal static void SyncSelection(SelectingItemsControl editor, AvaloniaPropertyChangedEventArgs change, string? valueMember)
        {
            if (change.Property == EditorValueProperty || change.Property == ItemsControl.ItemsSourceProperty)
            {
                editor.SelectedItem = ItemOf(editor.ItemsSource, editor.GetValue(EditorValueProperty), valueMember);
            }
            else if (change.Property == SelectingItemsControl.SelectedItemProperty && editor.SelectedItem is not null)
            {
                editor.SetValue(EditorValueProperty, ValueOf(editor.SelectedItem, valueMember));
            }
        }

        private static object? ValueOf(object? item, string? valueMember) => item switch
        {
            null => null,
            _ when !string.IsNullOrEmpty(valueMember) => item.GetType().GetProperty(valueMember)?.GetValue(item),
            EnumMemberInfo member => member.Value,
            _ => item
        };

        private static object? ItemOf(IEnumerable? items, object? value, string? valueMember) =>
            items?.Cast<object?>().FirstOrDefault(item => Equals(ValueOf(item, valueMember), value));
    }

    public class EditorValueChangedEventArgs(object? oldValue, object? newValue) : EventArgs
    {
        public object? OldValue { get; } = oldValue;
        public object? NewValue { get; } = newValue;
    }

    public class TextEditor : TextBox
    {
        public static readonly AttachedProperty<object?> EditorValueProperty = BaseEditor.EditorValueProperty.AddOwner<TextEditor>();
        public static readonly AttachedProperty<string?> ErrorTextProperty = BaseEditor.ErrorTextProperty.AddOwner<TextEditor>();

        protected override Type StyleKeyOverride => typeof(TextBox);

        public object? EditorValue { get => GetValue(EditorValueProperty); set => SetValue(EditorValueProperty, value); }

        public string? ErrorText { get => GetValue(ErrorTextProperty); set => SetValue(ErrorTextProperty, value); }

        protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
        {
            base.OnPropertyChanged(change);
            if (change.Property == EditorValueProperty)
            {
                var text = Convert.ToString(change.NewValue, CultureInfo.CurrentCulture);
                if (Text != text)
                {
                    Text = text;
                }
            }
            else if (change.Property == TextProperty && Convert.ToString(EditorValue, CultureInfo.CurrentCulture) != Text)
            {
                EditorValue = Text;
            }
            else if (change.Property == ErrorTextProperty)
            {
                BaseEditor.ShowError(this, ErrorText);
            }
        }
    }

    public class ButtonSettings : AvaloniaObject
    {
        public bool IsEnabled { get; set; } = true;
        public bool IsLeft { get; set; }
        public IImage? Glyph { get; set; }
        public Size GlyphSize { get; set; }
    }

    public class ButtonEditor : TextEditor
    {
        public static readonly StyledProperty<int> EditorValuePostDelayProperty =
            AvaloniaProperty.Register<ButtonEditor, int>(nameof(EditorValuePostDelay));

        public int EditorValuePostDelay { get => GetValue(EditorValuePostDelayProperty); set => SetValue(EditorValuePostDelayProperty, value); }

        /// <summary>
        /// This stub only stores EditorValuePostMode and EditorValuePostDelay. Each keystroke
        /// reaches EditorValue at once through the Text change, with none of the delayed posting
        /// the Eremex editor offers.
        /// </summary>
        public PostMode EditorValuePostMode { get; set; }

        /// <summary>
        /// This stub never draws NullValueButtonPosition or Buttons, unlike the Eremex button
        /// editor, which shows them beside the text.
        /// </summary>
        public ButtonPosition NullValueButtonPosition { get; set; }

        public AvaloniaList<ButtonSettings> Buttons { get; } = [];
    }

    public class SpinEditorProperties : AvaloniaObject
    {
        public decimal Minimum { get; set; }
        public decimal Maximum { get; set; } = decimal.MaxValue;
        public decimal Increment { get; set; } = 1;
        public string? DisplayFormatString { get; set; }
    }

    public class SpinEditor : NumericUpDown
    {
        public static readonly AttachedProperty<object?> EditorValueProperty = BaseEditor.EditorValueProperty.AddOwner<SpinEditor>();

        protected override Type StyleKeyOverride => typeof(NumericUpDown);

        public object? EditorValue { get => GetValue(EditorValueProperty); set => SetValue(EditorValueProperty, value); }

        /// <summary>
        /// This stub only stores Mask and applies no input mask, unlike the Eremex spin editor.
        /// </summary>
        public string? Mask { get; set; }

        protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
        {
            base.OnPropertyChanged(change);
            if (change.Property == EditorValueProperty && change.NewValue is IConvertible number)
            {
                var value = number.ToDecimal(CultureInfo.CurrentCulture);
                if (Value != value)
                {
                    Value = value;
                }
            }
            else if (change.Property == ValueProperty && Value is { } value &&
                     (EditorValue is not IConvertible current || current.ToDecimal(CultureInfo.CurrentCulture) != value))
            {
                EditorValue = value;
            }
        }
    }

    public class ComboBoxEditor : ComboBox
    {
        public static readonly AttachedProperty<object?> EditorValueProperty = BaseEditor.EditorValueProperty.AddOwner<ComboBoxEditor>();

        protected override Type StyleKeyOverride => typeof(ComboBox);

        public object? EditorValue { get => GetValue(EditorValueProperty); set => SetValue(EditorValueProperty, value); }

        public string? DisplayMember
        {
            get => (DisplayMemberBinding as Binding)?.Path;
            set => DisplayMemberBinding = value is null ? null : new Binding(value);
        }

        public string? ValueMember { get; set; }

        /// <summary>
        /// This stub only stores IsTextEditable, so the drop-down never accepts typed text, unlike
        /// the Eremex combo box editor.
        /// </summary>
        public bool IsTextEditable { get; set; }

        protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
        {
            if (change.Property == ItemTemplateProperty && ItemTemplate is not null)
            {
                // An item template shows the items in place of the display member.
                DisplayMemberBinding = null;
            }
            base.OnPropertyChanged(change);
            BaseEditor.SyncSelection(this, change, ValueMember);
        }
    }

    public class SegmentedEditor : ListBox
    {
        public static readonly AttachedProperty<object?> EditorValueProperty = BaseEditor.EditorValueProperty.AddOwner<SegmentedEditor>();

        public SegmentedEditor()
        {
            ItemsPanel = new FuncTemplate<Panel?>(() => new StackPanel { Orientation = Orientation.Horizontal });
            Styles.Add(new Style(selector => selector.OfType<ListBoxItem>())
            {
                Setters = { new Setter(PaddingProperty, new Thickness(4)) }
            });
        }

        protected override Type StyleKeyOverride => typeof(ListBox);

        public object? EditorValue { get => GetValue(EditorValueProperty); set => SetValue(EditorValueProperty, value); }

        public string? ValueMember { get; set; }

        protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
        {
            base.OnPropertyChanged(change);
            BaseEditor.SyncSelection(this, change, ValueMember);
        }
    }

    /// <summary>A framed group with a header.</summary>
    public class GroupBox : HeaderedContentControl
    {
        public GroupBox() =>
            Template = new FuncControlTemplate<GroupBox>((box, scope) => new Border
            {
                BorderThickness = new Thickness(1),
                BorderBrush = Brushes.Gray,
                CornerRadius = new CornerRadius(4),
                Margin = new Thickness(4),
                Padding = new Thickness(6),
                Child = new DockPanel
                {
                    Children =
                    {
                        new ContentPresenter { [DockPanel.DockProperty] = Dock.Top, FontWeight = FontWeight.SemiBold, [!ContentPresenter.ContentProperty] = box[!HeaderProperty] },
                        new ContentPresenter { Name = "PART_ContentPresenter", [!ContentPresenter.ContentProperty] = box[!ContentProperty] }.RegisterInNameScope(scope)
                    }
                }
            });
    }
}
