using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;

using Avalonia.Controls;
using Avalonia.Markup.Xaml;

using Eremex.AvaloniaUI.Controls.Common;
using Eremex.AvaloniaUI.Controls.Editors;

using Calculator.Common.Enums;

namespace Calculator.Views
{
    public class ChangeDeviceWindow : MxWindow
    {
        [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.2.2.0")]
        internal MxWindow ChangeWindow;

        public ChangeDeviceWindow()
        {
            InitializeComponent(true);
        }

        [MemberNotNull(nameof(ChangeWindow))]
        [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.2.2.0")]
        [ExcludeFromCodeCoverage]
        public void InitializeComponent(bool loadXaml = true)
        {
            if (loadXaml)
            {
                AvaloniaXamlLoader.Load(this);
            }

            ChangeWindow = this.FindNameScope()?.Find<MxWindow>("ChangeWindow")!;
        }
    }
}
