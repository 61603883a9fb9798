/*
 * Holds the panels and cable types as observable collections, each starting empty rather than
 * null.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;

namespace Calculator.Models;

public partial class Configuration : ObservableObject
{
    [ObservableProperty]
    private ObservableCollection<Panel> panels
        = [];

    [ObservableProperty] 
    private ObservableCollection<Cable> cables
        = [];
}
