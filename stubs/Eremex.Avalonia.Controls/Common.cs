// Stand-in for the Eremex Avalonia controls (assembly Eremex.Avalonia.Controls), which no registry serves here.
// Only the members that the Calculator calls, each a thin subclass handing the work on to Avalonia's own controls.
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Avalonia.Metadata;

[assembly: XmlnsDefinition("https://schemas.eremexcontrols.net/avalonia", "Eremex.AvaloniaUI.Controls.Common")]
[assembly: XmlnsDefinition("https://schemas.eremexcontrols.net/avalonia/editors", "Eremex.AvaloniaUI.Controls.Editors")]

namespace Eremex.AvaloniaUI.Controls.Common
{
    /// <summary>The Eremex window: Avalonia's Window.</summary>
    public class MxWindow : Window
    {
        protected override Type StyleKeyOverride => typeof(Window);

        public bool ShowMinimizeButton { get; set; } = true;

        public bool ShowMaximizeButton { get; set; } = true;
    }

    /// <summary>Attached settings of a TextBlock.</summary>
    public class TextBlockHelper
    {
        public static readonly AttachedProperty<bool> ShowTooltipWhenTrimmingProperty =
            AvaloniaProperty.RegisterAttached<TextBlockHelper, TextBlock, bool>("ShowTooltipWhenTrimming");

        public static bool GetShowTooltipWhenTrimming(TextBlock element) => element.GetValue(ShowTooltipWhenTrimmingProperty);

        public static void SetShowTooltipWhenTrimming(TextBlock element, bool value) => element.SetValue(ShowTooltipWhenTrimmingProperty, value);
    }

    /// <summary>One member of an enum, with the Name and Description of its [Display] attribute.</summary>
    public class EnumMemberInfo
    {
        public object Value { get; init; } = default!;
        public string Name { get; init; } = string.Empty;
        public string? Description { get; init; }
        public bool ShowName { get; init; } = true;

        public override string ToString() => Name;
    }

    /// <summary>The members of an enum as a list of items.</summary>
    public class EnumItemsSource : MarkupExtension
    {
        public Type? EnumType { get; set; }

        public bool ShowName { get; set; } = true;

        public override object ProvideValue(IServiceProvider serviceProvider) =>
            Enum.GetValues(EnumType!).Cast<object>().Select(value =>
            {
                var display = EnumType!.GetField(value.ToString()!)?.GetCustomAttribute<DisplayAttribute>();
                return new EnumMemberInfo
                {
                    Value = value,
                    Name = display?.Name ?? value.ToString()!,
                    Description = display?.Description,
                    ShowName = ShowName
                };
            }).ToList();
    }
}

namespace Eremex.AvaloniaUI.AvaloniaCompiler.AutoViewLocator.Infrastructure
{
    /// <summary>Names the suffix of the view that the view locator pairs with a view model.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class ViewSuffixAttribute(string suffix) : Attribute
    {
        public string Suffix { get; } = suffix;
    }

    /// <summary>Names the suffix of the view model that the view locator pairs with a view.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class ViewModelSuffixAttribute(string suffix) : Attribute
    {
        public string Suffix { get; } = suffix;
    }
}
