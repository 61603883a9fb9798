/*
 * Drives the add-device dialog for tests. A handler is registered for the dialog, and then the
 * panel's add command runs and shows it. The handler picks the device type, an optional cable, the
 * count and the length, and then presses the add button.
 */
using System.Linq;
using System.Threading.Tasks;
using Avalonia.LogicalTree;
using Calculator.Common.Enums;
using Calculator.ViewModels;
using Calculator.Views;
using Eremex.AvaloniaUI.Controls.Common;
using Eremex.AvaloniaUI.Controls.Editors;

namespace Calculator.Tests;

/// <summary>
/// Adds devices through the Add device dialog, as a user fills it in.
/// </summary>
public static class DeviceSteps
{
    public static async Task AddDevices(PanelConfigurationViewModel panel, EDeviceType type, int count = 1, double length = 10, string cable = null)
    {
        TestApp.OnDialog<AddDeviceWindow>(dialog =>
        {
            var combos = dialog.GetLogicalDescendants().OfType<ComboBoxEditor>().ToList();
            // The first combo lists device types as EnumMemberInfo items. First throws if the
            // requested type is not among them.
            combos[0].SelectedItem = combos[0].Items.Cast<EnumMemberInfo>().First(item => item.Value.Equals(type));
            if (cable is not null)
            {
                combos[1].SelectedItem = combos[1].Items.Cast<Models.Cable>().First(item => item.Name == cable);
            }
            var spins = dialog.GetLogicalDescendants().OfType<SpinEditor>().ToList();
            // spins[1] is left as the dialog set it. The length goes into the third spin editor as
            // a decimal.
            spins[0].Value = count;
            spins[2].Value = (decimal)length;
            TestApp.Press(dialog, "Добавить");
        });
        await panel.AddDeviceCommand.ExecuteAsync(null);
    }
}
