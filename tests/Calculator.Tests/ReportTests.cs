/*
 * Checks that the main view model's PDF and Excel report commands write a file holding each
 * panel's name, values and devices, and that with no panel they write an empty report and the
 * window stays open. Each test starts the main window headless. ReportPath must run before a
 * command, because the save picker returns whatever TestStorageProvider.NextPath holds when the
 * command asks. OkToMessageBoxesDuring presses OK on any message box the export shows, so the
 * awaited command can finish.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Avalonia.Headless.XUnit;
using Calculator.Common.Enums;
using Calculator.ViewModels;
using Calculator.Views;
using MiniExcelLibs;
using UglyToad.PdfPig;
using Xunit;

namespace Calculator.Tests;

public class ReportTests
{
    private static async Task<(MainWindow Window, MainViewModel ViewModel)> PanelWithDevices()
    {
        var (window, viewModel) = TestApp.StartMainWindow();
        await MainWindowTests.AddPanel(viewModel, "Корпус 1");
        // The panel gets two devices of type MC, each with length 100; the Excel test counts
        // exactly these two rows.
        await DeviceSteps.AddDevices(viewModel.SelectedPanel!, EDeviceType.MC, 2, length: 100);
        return (window, viewModel);
    }

    private static string ReportPath(string extension)
    {
        // A new GUID per call, in "N" format (32 hex digits, no hyphens), keeps each report in its
        // own temporary file.
        var path = Path.Combine(Path.GetTempPath(), $"report-{Guid.NewGuid():N}.{extension}");
        TestStorageProvider.NextPath = path;
        return path;
    }

    [AvaloniaFact]
    public async Task ExportToPdf_WritesEachPanelsNameValuesAndDevices()
    {
        var (window, viewModel) = await PanelWithDevices();
        var path = ReportPath("pdf");

        await TestApp.OkToMessageBoxesDuring(() => viewModel.PdfReportCommand.ExecuteAsync(window));

        using var pdf = PdfDocument.Open(path);
        // The words of every page are joined with single spaces, so a multi-word phrase or a unit
        // followed by its values can be matched as one substring.
        var text = string.Join(" ", pdf.GetPages().SelectMany(page => page.GetWords()).Select(word => word.Text));
        Assert.Contains("Корпус 1", text);
        Assert.Contains("в дежурном режиме, мА", text);
        Assert.Contains("мА 40 250", text);
        Assert.Contains("МС", text);
    }

    [AvaloniaFact]
    public async Task ExportToExcel_WritesEachPanelsNameValuesAndDevices()
    {
        var (window, viewModel) = await PanelWithDevices();
        var path = ReportPath("xlsx");

        await TestApp.OkToMessageBoxesDuring(() => viewModel.XlsxReportCommand.ExecuteAsync(window));

        // Without a header row, MiniExcel yields each row as a dictionary keyed by column.
        // Dropping the null cells leaves only the filled cells, in column order.
        var rows = MiniExcel.Query(path).Cast<System.Collections.Generic.IDictionary<string, object>>()
            .Select(row => row.Values.Where(cell => cell is not null).ToList()).ToList();
        Assert.Contains(rows, row => row.SequenceEqual(["Название ЦБ", "Корпус 1"]));
        // Numeric cells come back as double, so the expected values are written as 40d and 250d.
        Assert.Contains(rows, row => row.SequenceEqual(["в дежурном режиме, мА", 40d, 250d]));
        // Only rows with at least three filled cells are checked, so that reading index 2 stays in
        // range.
        Assert.Equal(2, rows.Count(row => row.Count > 2 && Equals(row[2], "МС")));
    }

    [AvaloniaFact]
    public async Task ExportWithNoPanel_WritesAnEmptyReportOfEachKind_AndTheProgramGoesOn()
    {
        var (window, viewModel) = TestApp.StartMainWindow();
        var pdfPath = ReportPath("pdf");
        await TestApp.OkToMessageBoxesDuring(() => viewModel.PdfReportCommand.ExecuteAsync(window));
        var xlsxPath = ReportPath("xlsx");
        await TestApp.OkToMessageBoxesDuring(() => viewModel.XlsxReportCommand.ExecuteAsync(window));

        using var pdf = PdfDocument.Open(pdfPath);
        // The empty PDF still has exactly one page, and that page has no words.
        Assert.Empty(Assert.Single(pdf.GetPages()).GetWords());
        Assert.Empty(MiniExcel.Query(xlsxPath));
        Assert.True(window.IsVisible);
    }
}
