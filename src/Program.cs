/*
 * Runs the whole tool in order: awaits IODBSetupService.Go, classifies the installed program names
 * into one compatibility map, prints a table, bar chart and summary from it, and writes an HTML
 * report whose path is printed. Any exception is logged and every collected error shown.
 */
using Spectre.Console;
using Teleport.Classification;
using Teleport.Exceptions;
using Teleport.Finders;
using Teleport.Local;
using Teleport.Models.Meta;
using Teleport.Visuals;
using Teleport.Visuals.Responsive;

try
{
    Meta.ShowAbout();
    await IODBSetupService.Go();
    var map = await Classifier.ClassifyAllProgramsAsync(Grabber.GetInstalledSoftware());
    AnsiConsole.Write(map.ToTable());

    var (bars, barsText) = await Bars.GetBarsFromCompatMap(map);
    // An empty chart is not drawn, but its text line is always printed.
    if (bars.Data.Count > 0)
        AnsiConsole.Write(bars);
    AnsiConsole.WriteLine(barsText);

    var (summary, summaryText) = await HorizontalSummary.GetHSummaryFromMap(map);
    AnsiConsole.Write(summary);
    AnsiConsole.WriteLine(summaryText);

    AnsiConsole.WriteLine($"Report: {await ResponsiveVisualGenerator.CreateAndWriteReportFromMap(map)}");
}
catch (Exception e)
{
    Logger.LogVerboseError("main", "Error in main", e);
    Logger.ShowAllErrors();
}
