/*
 * Tests device editing on a panel in the headless UI. Each test builds a non-ring panel through
 * LinePanel and selects lines or devices in the DevicesTree the way clicks would. It then drives
 * the panel view model's commands, mostly through their dialogs, and checks the tree, numbering,
 * lengths, address count and computed values. The selection is set before each command runs, since
 * the outcomes depend on what the tree holds selected. Click and the drag helper send real mouse
 * and drag input for the steps that need it.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Avalonia.Input.Raw;
using Avalonia.LogicalTree;
using Avalonia.VisualTree;
using Calculator.Common.Enums;
using Calculator.Models;
using Calculator.Models.Base;
using Calculator.ViewModels;
using Calculator.Views;
using Eremex.AvaloniaUI.Controls.Bars;
using Eremex.AvaloniaUI.Controls.Common;
using Eremex.AvaloniaUI.Controls.DataGrid;
using Eremex.AvaloniaUI.Controls.Editors;
using Eremex.AvaloniaUI.Controls.TreeList;
using Xunit;

namespace Calculator.Tests;

public class PanelTests
{
    /// <summary>
    /// Starts a window with one non-ring panel, so it has Line1 and Line2. Layout is run so that
    /// the view's controls can be found.
    /// </summary>
    private static async Task<(MainWindow Window, PanelConfigurationViewModel Panel, PanelConfiguration View)> LinePanel()
    {
        var (window, viewModel) = TestApp.StartMainWindow();
        await MainWindowTests.AddPanel(viewModel, "ЦБ");
        window.UpdateLayout();
        return (window, viewModel.SelectedPanel!, viewModel.SelectedView!);
    }

    private static TreeListControl Tree(PanelConfiguration view) => view.FindControl<TreeListControl>("DevicesTree")!;

    /// <summary>
    /// Selects these items in the device tree, as clicks (the first) and Ctrl+clicks (the others) do.
    /// </summary>
    private static void Select(PanelConfiguration view, params PanelChild[] items)
    {
        // Setting SelectedItem first replaces any earlier selection, and the rest are then added
        // to it. items must hold at least one element.
        var tree = Tree(view);
        tree.SelectedItem = items[0];
        foreach (var item in items.Skip(1))
        {
            tree.SelectedItems.Add(item);
        }
    }

    private static Channel Line1(PanelConfigurationViewModel panel) => panel.Panel.Channels[0];

    /// <summary>
    /// Clicks the middle of this control with the mouse, in whichever window or popup shows it.
    /// </summary>
    private static void Click(Control control)
    {
        var topLevel = TopLevel.GetTopLevel(control)!;
        // Layout is run so that Bounds are current, including for a popup that has just opened.
        topLevel.UpdateLayout();
        // The centre is mapped into the top level's coordinates, which is where the mouse input is
        // sent.
        var point = control.TranslatePoint(new Point(control.Bounds.Width / 2, control.Bounds.Height / 2), topLevel)!.Value;
        topLevel.MouseDown(point, MouseButton.Left);
        topLevel.MouseUp(point, MouseButton.Left);
    }

    [AvaloniaFact]
    public async Task AddDevices_StandOnTheSelectedLineOrUnderABranchingIsolator_Numbered()
    {
        var (_, panel, view) = await LinePanel();
        var line = Line1(panel);
        Select(view, line);

        // Devices go after those already on the selected line. The isolator is then selected, so
        // the next two devices go under it.
        await DeviceSteps.AddDevices(panel, EDeviceType.IPD_SHA, 3, length: 10);
        await DeviceSteps.AddDevices(panel, EDeviceType.ISO_FP_T);
        var tee = line.Children.Last();
        Select(view, tee);
        await DeviceSteps.AddDevices(panel, EDeviceType.AM_NO, 2, length: 5);

        Assert.Equal([EDeviceType.IPD_SHA, EDeviceType.IPD_SHA, EDeviceType.IPD_SHA, EDeviceType.ISO_FP_T], line.Children.Select(device => device.Name));
        // The line's four devices are numbered 1 to 4 in order.
        Assert.Equal([1, 2, 3, 4], line.Children.Select(device => device.AlternationCount));
        Assert.All(line.Children, device => Assert.Same(line, device.SublineRootElement));
        Assert.Equal([EDeviceType.AM_NO, EDeviceType.AM_NO], tee.Children.Select(device => device.Name));
        Assert.All(tee.Children, device => Assert.Same(tee, device.SublineRootElement));
        // Five addresses are in use, and a text box shows this as 5/255.
        Assert.Equal(5, panel.CountAddress);
        // The line remembers the length of the last devices added to it, which is 5, from the
        // branch.
        Assert.Equal(5, line.LastAddedCableLength);
        Assert.Contains(view.GetLogicalDescendants().OfType<TextBox>(), box => box.Text == "5/255");
        // Total length sums cable lengths along the path: three detectors at 10, the isolator at
        // 10, then 5 and 5 under it, giving 50.
        Assert.Equal(50, tee.Children.Last().TotalLength);
    }

    [AvaloniaFact]
    public void AddDeviceDialog_NeverAddsPast255Addresses()
    {
        var line = new Channel { Name = ELineName.Line1 };
        var cables = new ObservableCollection<Cable> { new() { Name = "Кабель", Resistivity = 0.1 } };
        // The dialog is built directly, with 250 addresses already used on the line.
        var dialog = new AddDeviceWindowViewModel(line, 250, line, cables) { SelectedDeviceType = EDeviceType.AMC_44 };

        // 255 - 250 = 5 devices of this type fit, so a count of 6 disables adding and 5 enables
        // it.
        Assert.Equal((1, 8, 5), (dialog.StartAddress, dialog.MaxAddress, dialog.MaxCount));
        dialog.Count = 6;
        Assert.False(dialog.AddCommand.CanExecute(null));
        dialog.Count = 5;
        Assert.True(dialog.AddCommand.CanExecute(null));
    }

    [AvaloniaFact]
    public async Task ComputedValues_AreShownAndEachValuePastItsLimitIsFlagged()
    {
        var (window, panel, view) = await LinePanel();
        Select(view, Line1(panel));

        // Thirteen devices of length 250 push some values past their limits. The text box showing
        // 260 carries a validation error.
        await DeviceSteps.AddDevices(panel, EDeviceType.MC, 13, length: 250);
        window.UpdateLayout();

        var current = view.GetLogicalDescendants().OfType<TextBox>().First(box => box.Text == "260");
        Assert.True(DataValidationErrors.GetHasErrors(current));
        // 3000 is 12 × 250, the total length at the twelfth device.
        var totalLengths = view.GetVisualDescendants().OfType<TextEditor>().Where(editor => editor.Text == "3000").ToList();
        Assert.NotEmpty(totalLengths);
        // A value past its limit is flagged with editor error text and a visible warning sign.
        Assert.Contains(view.GetVisualDescendants().OfType<TextEditor>(), editor => editor.ErrorText == "Превышен допустимый параметр!");
        Assert.Contains(view.GetVisualDescendants().OfType<TextBlock>(), text => text.Text == "⚠" && text.IsVisible);
    }

    [AvaloniaFact]
    public async Task DeleteDevices_AsksFirst_AndRemovesTheSelected()
    {
        var (_, panel, view) = await LinePanel();
        var line = Line1(panel);
        Select(view, line);
        await DeviceSteps.AddDevices(panel, EDeviceType.IPD_SHA, 3);
        Select(view, line.Children[0], line.Children[1]);

        // Answering Нет leaves all three devices.
        TestApp.AnswerMessageBox("Нет");
        panel.DeleteDeviceCommand.Execute(null);
        Assert.Equal(3, line.Children.Count);

        var kept = line.Children[2];
        TestApp.AnswerMessageBox("Да");
        panel.DeleteDeviceCommand.Execute(null);

        // Only the third device remains. Its total length drops to its own 10, and the address
        // count drops to 1.
        Assert.Same(kept, Assert.Single(line.Children));
        Assert.Equal(1, panel.CountAddress);
        Assert.Equal(0.3, panel.LineICommon);
        Assert.Equal(10, kept.TotalLength);

        // A selection that holds a line as well: the line stays, every selected device goes.
        Select(view, line);
        await DeviceSteps.AddDevices(panel, EDeviceType.AM_NO, 2);
        // After the adds, the line holds the detector and two AM_NO devices. Removing the first
        // and third leaves one AM_NO, renumbered 1.
        Select(view, line.Children[0], line, line.Children[2]);
        TestApp.AnswerMessageBox("Да");
        panel.DeleteDeviceCommand.Execute(null);

        Assert.Equal(EDeviceType.AM_NO, Assert.Single(line.Children).Name);
        Assert.Equal((1, 1.2, 1), (panel.CountAddress, panel.LineICommon, line.Children[0].AlternationCount));
    }

    [AvaloniaFact]
    public async Task MoveDevice_UpAndDown_RenumbersAndRecomputes()
    {
        var (_, panel, view) = await LinePanel();
        var line = Line1(panel);
        Select(view, line);
        // The lengths are 10 and 20. Moved first, the second device's total is its own 20; moved
        // back, its total is 10 + 20 = 30.
        await DeviceSteps.AddDevices(panel, EDeviceType.IPD_SHA, 1, length: 10);
        await DeviceSteps.AddDevices(panel, EDeviceType.AM_NO, 1, length: 20);
        var mark = line.Children[1];
        Select(view, mark);

        panel.UpDeviceCommand.Execute(null);

        Assert.Equal([EDeviceType.AM_NO, EDeviceType.IPD_SHA], line.Children.Select(device => device.Name));
        Assert.Equal((1, 20d), (mark.AlternationCount, mark.TotalLength));
        // The first device cannot move further up.
        Assert.False(panel.UpDeviceCommand.CanExecute(null));

        panel.DownDeviceCommand.Execute(null);

        Assert.Equal((2, 30d), (mark.AlternationCount, mark.TotalLength));
    }

    [AvaloniaFact]
    public async Task ChangeDeviceType_ChangesTheTypeAndAddresses()
    {
        var (_, panel, view) = await LinePanel();
        Select(view, Line1(panel));
        await DeviceSteps.AddDevices(panel, EDeviceType.IPD_SHA);
        var device = Line1(panel).Children[0];
        Select(view, device);

        // The last combo is the device type, and the last spin editor is its address count.
        TestApp.OnDialog<ChangeDeviceWindow>(dialog =>
        {
            var type = dialog.GetLogicalDescendants().OfType<ComboBoxEditor>().Last();
            type.SelectedItem = type.Items.Cast<EnumMemberInfo>().First(item => item.Value.Equals(EDeviceType.AMC_44));
            dialog.GetLogicalDescendants().OfType<SpinEditor>().Last().Value = 8;
            TestApp.Press(dialog, "Обновить");
        });
        await panel.ChangeDeviceTypeCommand.ExecuteAsync(null);

        Assert.Equal((EDeviceType.AMC_44, 8), (device.Name, device.AddressesUsed));
        // The button bound to the used-addresses command becomes enabled for the changed device.
        Assert.True(view.GetLogicalDescendants().OfType<Button>().Single(button => button.Command == panel.EditUsedAddressesCountCommand).IsEffectivelyEnabled);
        // One device using 8 addresses gives an address count of 8.
        Assert.Equal(8, panel.CountAddress);
        Assert.Equal(1.5, panel.LineICommon);
    }

    [AvaloniaFact]
    public async Task EditUsedAddresses_ChangesTheDevicesAndTheAddressCount()
    {
        var (_, panel, view) = await LinePanel();
        Select(view, Line1(panel));
        await DeviceSteps.AddDevices(panel, EDeviceType.AMC_44, 2);
        Assert.Equal(2, panel.CountAddress);
        // Both devices are selected, so the dialog's value applies to each: 2 × 4 = 8 addresses.
        Select(view, Line1(panel).Children[0], Line1(panel).Children[1]);

        TestApp.OnDialog<ChangeUsedAddressesCountWindow>(dialog =>
        {
            TestApp.Find<SpinEditor>(dialog).Value = 4;
            TestApp.Press(dialog, "Изменить");
        });
        await panel.EditUsedAddressesCountCommand.ExecuteAsync(null);

        Assert.All(Line1(panel).Children, device => Assert.Equal(4, device.AddressesUsed));
        Assert.Equal(8, panel.CountAddress);
    }

    [AvaloniaFact]
    public async Task EditLine_ChangesPanelNameCableAndLengthOfItsDevices()
    {
        var (_, panel, view) = await LinePanel();
        var line = Line1(panel);
        Select(view, line);
        await DeviceSteps.AddDevices(panel, EDeviceType.ISO_FP_T);
        Select(view, line.Children[0]);
        await DeviceSteps.AddDevices(panel, EDeviceType.IPD_SHA);
        Select(view, line);
        // The setup puts an isolator on the line with a detector under it. The line is then
        // selected so that the dialog edits it.
        var cable = panel.Cables[1];

        TestApp.OnDialog<ChangeCableParametersWindow>(dialog =>
        {
            TestApp.Find<TextEditor>(dialog).Text = "ЦБ новый";
            var checks = dialog.GetLogicalDescendants().OfType<CheckBox>().ToList();
            // With both boxes ticked, both the cable and the length change.
            checks[0].IsChecked = true;
            checks[1].IsChecked = true;
            dialog.GetLogicalDescendants().OfType<ComboBoxEditor>().Last().SelectedItem = cable;
            TestApp.Find<SpinEditor>(dialog).Value = 50;
            TestApp.Press(dialog, "Изменить");
        });
        await panel.EditCableCommand.ExecuteAsync(null);

        // The new name reaches both the view model and the panel model.
        Assert.Equal(("ЦБ новый", "ЦБ новый"), (panel.Name, panel.Panel.Name));
        var child = line.Children[0].Children[0];
        Assert.All(new[] { line.Children[0], child }, device => Assert.Equal((cable, 50d), (device.Cable, device.LineLength)));
        // Each device now has a length of 50, so the branch device's total is 50 + 50 = 100.
        Assert.Equal(100, child.TotalLength);

        // A line that has no last cable, as a file saved without it brings it back: picked in the dialog, it shows the first cable, and its devices get that one.
        var line2 = panel.Panel.Channels[1];
        Select(view, line2);
        await DeviceSteps.AddDevices(panel, EDeviceType.IPD_SHA, cable: panel.Cables[2].Name);
        line2.LastAddedCableItem = null;
        Select(view, line);
        TestApp.OnDialog<ChangeCableParametersWindow>(dialog =>
        {
            var lines = dialog.GetLogicalDescendants().OfType<ComboBoxEditor>().First();
            Click(lines);
            Click(lines.GetLogicalDescendants().OfType<ComboBoxItem>().First(item => item.Content == line2));
            Click(dialog.GetLogicalDescendants().OfType<CheckBox>().First());
            TestApp.Press(dialog, "Изменить");
        });
        await panel.EditCableCommand.ExecuteAsync(null);

        Assert.Same(panel.Cables[0], line2.Children[0].Cable);
    }

    [AvaloniaFact]
    public async Task CopyPasteDevices_FromTheTreeMenu_GivesIndependentCopiesOnAnotherLine()
    {
        var (_, panel, view) = await LinePanel();
        Select(view, Line1(panel));
        await DeviceSteps.AddDevices(panel, EDeviceType.IPD_SHA, 2);
        var originals = Line1(panel).Children.ToList();
        var tree = Tree(view);
        Select(view, originals[0], originals[1]);
        // Opening the tree's context menu yields its toolbar items. The first copies the
        // selection, and the second pastes onto the selected line.
        tree.ContextMenu!.Open(tree);
        var items = tree.ContextMenu.Items.Cast<ToolbarButtonItem>().ToList();

        Assert.True(items[0].Command!.CanExecute(null));
        items[0].Command.Execute(null);
        var line2 = panel.Panel.Channels[1];
        Select(view, line2);
        items[1].Command!.Execute(null);

        Assert.Equal(2, line2.Children.Count);
        Assert.All(line2.Children, copy => Assert.Same(line2, copy.SublineRootElement));
        Assert.DoesNotContain(line2.Children[0], originals);
        // The copies are new objects, and the address count rises to 2 + 2 = 4.
        Assert.Equal(4, panel.CountAddress);
        Assert.Equal(0.6, panel.LineI2);
    }

    [AvaloniaFact]
    public async Task DragDevice_OntoALine_UnderABranchingIsolator_AndAfterAnotherDevice()
    {
        var (window, panel, view) = await LinePanel();
        var line = Line1(panel);
        var line2 = panel.Panel.Channels[1];
        Select(view, line);
        await DeviceSteps.AddDevices(panel, EDeviceType.IPD_SHA);
        await DeviceSteps.AddDevices(panel, EDeviceType.ISO_FP_T);
        await DeviceSteps.AddDevices(panel, EDeviceType.AM_NO);
        await DeviceSteps.AddDevices(panel, EDeviceType.AVO_5);
        var (smoke, tee, mark, light) = (line.Children[0], line.Children[1], line.Children[2], line.Children[3]);
        var tree = Tree(view);

        // Presses, moves 20 pixels and releases over the selected item, then sends enter, over and
        // drop at the target's centre. The DataObject is empty; the item that moves is the one
        // selected and pressed.
        void Drag(PanelChild item, PanelChild target)
        {
            window.UpdateLayout();
            Select(view, item);
            window.UpdateLayout();
            var from = Centre(item);
            window.MouseDown(from, MouseButton.Left);
            window.MouseMove(from + new Point(0, 20), RawInputModifiers.LeftMouseButton);
            window.MouseUp(from + new Point(0, 20), MouseButton.Left);
            var data = new DataObject();
            window.DragDrop(Centre(target), RawDragEventType.DragEnter, data, DragDropEffects.Move);
            window.DragDrop(Centre(target), RawDragEventType.DragOver, data, DragDropEffects.Move);
            window.DragDrop(Centre(target), RawDragEventType.Drop, data, DragDropEffects.Move);
        }

        Point Centre(PanelChild item)
        {
            // Finds the tree row bound to the item and takes a point 5 pixels into its first text
            // block, halfway down, in window coordinates.
            var container = tree.GetVisualDescendants().OfType<TreeViewItem>().First(node => node.DataContext == item);
            var header = container.GetVisualDescendants().OfType<TextBlock>().First();
            return header.TranslatePoint(new Point(5, header.Bounds.Height / 2), window)!.Value;
        }

        // Dropped on a line, the device moves onto that line.
        Drag(mark, line2);
        Assert.Same(mark, Assert.Single(line2.Children));
        Assert.Same(line2, mark.SublineRootElement);

        // Dropped on a branching isolator, the device goes under it.
        Drag(smoke, tee);
        Assert.Same(smoke, Assert.Single(tee.Children));
        Assert.Same(tee, smoke.SublineRootElement);

        Drag(light, mark);
        Assert.Equal([mark, light], line2.Children);
        Assert.Same(line2, light.SublineRootElement);
        Assert.Equal([tee], line.Children);
    }

    [AvaloniaFact]
    public async Task EditCableOrLengthInTheGrid_RecomputesTheValues()
    {
        var (window, panel, view) = await LinePanel();
        Select(view, Line1(panel));
        await DeviceSteps.AddDevices(panel, EDeviceType.IPD_SHA, 2, length: 10);
        window.UpdateLayout();
        // The grid is found by its name after layout has built its rows.
        var grid = view.FindControl<DataGridControl>("DevicesGrid")!;
        var first = Line1(panel).Children[0];

        var length = grid.GetVisualDescendants().OfType<SpinEditor>().First();
        length.Focus();
        // Setting the first device's length to 100 gives totals of 100 and 100 + 10 = 110.
        length.Value = 100;
        Assert.Equal((100d, 110d), (first.TotalLength, Line1(panel).Children[1].TotalLength));

        // The first device's cable is picked from its cell's list with the mouse: the list opens, an item is clicked.
        var cable = grid.GetVisualDescendants().OfType<ComboBoxEditor>().First();
        Click(cable);
        // Only the first device's cable is picked, yet the second device's full resistance changes
        // as well.
        Click(cable.GetLogicalDescendants().OfType<ComboBoxItem>().First(item => item.Content == panel.Cables[4]));
        Assert.Same(panel.Cables[4], first.Cable);
        Assert.Equal((2.52, 3.78), (first.FullLineResistance, Line1(panel).Children[1].FullLineResistance));
        // The line's value equals the last device's full resistance, 3.78.
        Assert.Equal(3.78, panel.LineR1);
    }
}
