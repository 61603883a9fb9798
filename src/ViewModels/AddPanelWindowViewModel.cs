/*
 * Backs the dialog that adds a panel to a configuration from a description and a ring flag.
 * AddPanel appends the new Panel and then closes the window with true.
 */
using System.Collections.ObjectModel;
using System.Linq;

using Calculator.Common.Enums;
using Calculator.Models;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace Calculator.ViewModels;

public partial class AddPanelWindowViewModel : ViewModelBase
{
    private readonly Configuration configuration;

    [ObservableProperty]
    private string description = string.Empty;

    [ObservableProperty]
    private bool isLoop;

    public AddPanelWindowViewModel(Configuration configuration)
    {
        this.configuration = configuration;
    }

    /// <summary>
    /// Добавляет ЦБ: кольцо — одна линия «ША», иначе линии «ША1» и «ША2».
    /// </summary>
    [RelayCommand]
    private void AddPanel(Avalonia.Controls.Window window)
    {
        // Both the panel's run and each channel's last-used cable start as the configuration's
        // first cable; an empty cable list throws here.
        var cable = configuration.Cables.First();
        var lineNames = IsLoop ? new[] { ELineName.LineRing } : new[] { ELineName.Line1, ELineName.Line2 };

        configuration.Panels.Add(new Panel
        {
            Name = Description,
            IsLoop = IsLoop,
            Cable = cable,
            Channels = new ObservableCollection<Channel>(lineNames.Select(lineName => new Channel
            {
                Name = lineName,
                LastAddedCableItem = cable
            }))
        });

        window.Close(true);
    }
}
