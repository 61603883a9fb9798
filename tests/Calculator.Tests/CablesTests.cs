/*
 * Drives the cables dialog end to end on a headless main window. It adds a cable, edits a
 * resistivity and checks that device and line resistances follow. It then removes a cable that
 * devices use after answering the confirmation, and checks that the users move to the new first
 * cable.
 */
using System.Linq;
using System.Threading.Tasks;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.LogicalTree;
using Avalonia.VisualTree;
using Calculator.Common.Enums;
using Calculator.Views;
using Eremex.AvaloniaUI.Controls.Editors;
using Xunit;

namespace Calculator.Tests;

public class CablesTests
{
    [AvaloniaFact]
    public async Task Cables_AddOne_EditAResistivity_RemoveOneMovingItsUsers_EveryPanelRecomputed()
    {
        var (_, viewModel) = TestApp.StartMainWindow();
        await MainWindowTests.AddPanel(viewModel, "ЦБ-1");
        var panel = viewModel.SelectedPanel!;
        await DeviceSteps.AddDevices(panel, EDeviceType.MC, 2, length: 100);
        var first = viewModel.CurrentConfiguration.Cables[0];
        Assert.Equal(12.6, panel.Panel.Channels[0].Children[0].TotalResistance);

        // Registered before ShowCablesCommand runs, because the callback acts inside the window
        // that the command opens. The asserts after ExecuteAsync run only once that window is
        // closed.
        TestApp.OnDialog<CablesWindow>(cables =>
        {
            var buttons = cables.GetLogicalDescendants().OfType<Button>().ToList();
            TestApp.Press(buttons[0]);
            Assert.Equal(6, viewModel.CurrentConfiguration.Cables.Count);

            cables.UpdateLayout();
            var resistivity = cables.GetVisualDescendants().OfType<NumericUpDown>().First();
            resistivity.Focus();
            resistivity.Value = 0.2m;
            // 20 is the device's 100 m length times the new 0.2 resistivity.
            Assert.Equal(20, panel.Panel.Channels[0].Children[0].TotalResistance);
            Assert.Equal(40.2, panel.LineR1);

            cables.GetVisualDescendants().OfType<TextEditor>().First().Focus();
            TestApp.AnswerMessageBox("Да");
            // The Yes answer is set before the press, because the confirmation box waits for a
            // reply before the removal goes on.
            TestApp.Press(buttons[1]);
            cables.Close();
        });
        await viewModel.ShowCablesCommand.ExecuteAsync(null);

        Assert.DoesNotContain(first, viewModel.CurrentConfiguration.Cables);
        var moved = viewModel.CurrentConfiguration.Cables[0];
        Assert.All(panel.Panel.Channels[0].Children, device => Assert.Same(moved, device.Cable));
        Assert.Same(moved, panel.Panel.Cable);
        Assert.Equal(7.48, panel.Panel.Channels[0].Children[0].TotalResistance);
    }
}
