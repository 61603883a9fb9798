/*
 * Models a panel line whose children are devices, offering a flattened device list and a deep
 * copy. A Name change also raises NameString, which reads the display text from the enum value's
 * attribute.
 */
using System.Linq;
using System.Collections.Generic;
using Newtonsoft.Json;
using Calculator.Common.Enums;
using Calculator.Common.Enums.Extensions;
using CommunityToolkit.Mvvm.ComponentModel;
using Calculator.Models.Base;

namespace Calculator.Models;
public partial class Channel : PanelChild
{
    public override string NameString => Name.GetNameAttribute();
    public override bool HasChildren => true;
    /// <summary>
    /// Only the LineRing line type shows panel settings.
    /// </summary>
    public override bool ShowPanelSettings => Name is ELineName.LineRing;

    [JsonIgnore]
    public List<Device> AllDevice => Children.SelectMany(item =>
    {
        var devices = new List<Device> { item };
        if (item.Children.Any())
        {
            devices.AddRange(item.Children);
        }

        return devices;
    }).ToList();


    public Channel Clone()
    {
        // The Cable object is assigned by reference, so the clone and the original share the same
        // Cable instance.
        var channel = new Channel
        {
            LastAddedCableItem = LastAddedCableItem,
            LastAddedCableLength = LastAddedCableLength,
            Name = Name
        };

        foreach (var child in Children)
        {
            // Each child is cloned recursively with the new channel as its parent, giving a
            // separate device tree.
            channel.Children.Add(child.Clone(channel));
        }

        return channel;
    }
    [ObservableProperty]
    private Cable lastAddedCableItem = default!;
    [ObservableProperty]
    private double lastAddedCableLength;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(NameString))]
    private ELineName name;
}
