using Calculator.ViewModels;

namespace Calculator.Models.Report;

/// <summary>
/// Данные одного ЦБ для отчёта.
/// </summary>
public class Configuration
{
    public Configuration(PanelConfigurationViewModel panel)
    {
        Name = panel.Name;
    }

    public string Name { get; }
}
