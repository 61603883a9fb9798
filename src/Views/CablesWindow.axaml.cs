namespace Calculator.Views {
    using Avalonia.Markup.Xaml;
    using Eremex.AvaloniaUI.Controls.Common;

    public class CablesWindow : MxWindow {
        public CablesWindow() {
            InitializeComponent(true);
        }
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.2.2.0")]
        [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverageAttribute()]
        public void InitializeComponent(bool loadXaml = true) {
            if (loadXaml) {
                AvaloniaXamlLoader.Load(this);
            }
        }
    }
}
