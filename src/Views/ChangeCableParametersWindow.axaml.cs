using Avalonia.Markup.Xaml;

namespace Calculator.Views;

public class ChangeCableParametersWindow : Eremex.AvaloniaUI.Controls.Common.MxWindow
{
    public ChangeCableParametersWindow()
    {
        InitializeComponent();
    }

    [System.CodeDom.Compiler.GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.2.2.0")]
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    public void InitializeComponent(bool loadXaml = true)
    {
        if (loadXaml)
        {
            AvaloniaXamlLoader.Load(this);
        }
    }
}
