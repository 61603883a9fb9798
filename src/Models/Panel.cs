/*
 * Observable model of a panel: its name, whether its lines form a ring, its channels, and the
 * cable and length of its own run. TotalResistance is derived from that run and is re-notified
 * when Cable or LineLength changes. Clone deep-copies the channels but keeps the same Cable
 * instance.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using Newtonsoft.Json;

namespace Calculator.Models;

/// <summary>
/// Центральный блок (ЦБ) с его линиями «ША».
/// </summary>
public partial class Panel : ObservableObject
{
    [ObservableProperty]
    private string name = default!;

    [ObservableProperty]
    private bool isLoop;

    [ObservableProperty]
    private ObservableCollection<Channel> channels = [];

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(TotalResistance))]
    private Cable cable = default!;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(TotalResistance))]
    private double lineLength;

    [ObservableProperty]
    private double totalLength;

    [JsonIgnore]
    public double TotalResistance => Math.Round(LineLength * Cable.Resistivity, 4);

    public Panel Clone() => new()
    {
        Name = Name,
        IsLoop = IsLoop,
        Cable = Cable,
        LineLength = LineLength,
        TotalLength = TotalLength,
        Channels = new ObservableCollection<Channel>(Channels.Select(channel => channel.Clone()))
    };
}
