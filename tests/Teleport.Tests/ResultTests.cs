/*
 * Builds a nine-program map and checks everything made from it: the bar and breakdown counts and
 * texts, the console table's order, the HTML report's summary, chart data and rows, and the about
 * banner. The map holds two Proton programs, three Wine, and one each of none, native, yabridge
 * and Flatpak. An empty map is checked to give 0/0 with 0% in both the bar text and the report.
 */
using Spectre.Console;
using Teleport.Models;
using Status = Teleport.Models.Status;
using Teleport.Models.Meta;
using Teleport.Models.Ratings;
using Teleport.Visuals;
using Teleport.Visuals.Responsive;

namespace Teleport.Tests;

public class ResultTests
{
    // One program of each kind, in no particular order.
    private static CompatibilityMap Sample()
    {
        var map = new CompatibilityMap();
        // Only the rating passed is set; the other stays null.
        void Add(string name, StatusType type, ProtonRating? proton = null, WineRating? wine = null) =>
            map.Add(new CompatibilityPair { Name = name, State = new Status(type) { ProtonRating = proton, WineRating = wine } });
        Add("Old Tool", StatusType.NONE);
        Add("Hades", StatusType.PROTON, ProtonRating.Gold);
        Add("Acme <b>Labels</b> & Co", StatusType.WINE, wine: WineRating.None);
        Add("Notepad++", StatusType.WINE, wine: WineRating.Platinum);
        Add("Zed", StatusType.NATIVE);
        Add("Paint Tool", StatusType.WINE, wine: WineRating.Garbage);
        Add("Serum", StatusType.YABRIDGE);
        Add("Audacity", StatusType.FLATPAK);
        Add("Portal 2", StatusType.PROTON, ProtonRating.Platinum);
        return map;
    }

    [Fact]
    public async Task BarsAndBreakdownCountEachCategory()
    {
        var (bars, barsText) = await Bars.GetBarsFromCompatMap(Sample());
        var (breakdown, breakdownText) = await HorizontalSummary.GetHSummaryFromMap(Sample());

        // Audacity's Flatpak status is counted as Native (2 with Zed). The NONE program and the
        // Wine program rated None share the "No WineHQ entry found" bar (2).
        Assert.Equal([("[green]Native[/]", 2), ("[cyan]Proton - Platinum[/]", 1), ("[gold1]Proton - Gold[/]", 1),
                ("[sandybrown](May work via yabridge)[/]", 1), ("[cyan]Wine - Platinum[/]", 1), ("[red]Wine - Garbage[/]", 1),
                ("[red3]No WineHQ entry found[/]", 2)],
            bars.Data.Select(bar => (bar.Label, bar.Value)));
        // 6 is every bar except the two no-entry programs and Wine - Garbage: 9 − 3. 6/9 is 66.7%,
        // shown as 66, so the percentage is cut, not rounded.
        Assert.Equal("6/9 (66%) of currently installed programs will run on Linux.", barsText);
        // Wine without a rating is left out of the breakdown, as its generator says.
        Assert.Equal([("Native", 2), ("Proton - Platinum", 1), ("Proton - Gold", 1), ("(May work via yabridge)", 1),
                ("Wine - Platinum", 1), ("Wine - Garbage", 1), ("No WineHQ entry found", 1)],
            breakdown.Data.Select(item => (item.Label, item.Value)));
        // 7 matches the breakdown's rows without its no-entry row, so Wine - Garbage counts here,
        // and no percentage is shown.
        Assert.Equal("7/9 of currently installed programs will run on Linux.", breakdownText);
    }

    [Fact]
    public void TableIsSortedByCompatibility()
    {
        var output = new StringWriter();
        // ANSI is off so the captured table holds no escape codes and names can be found as plain
        // text.
        var console = AnsiConsole.Create(new AnsiConsoleSettings { Out = new AnsiConsoleOutput(output), Ansi = AnsiSupport.No });

        console.Write(Sample().ToTable());

        string[] order = ["Zed", "Audacity", "Portal 2", "Hades", "Serum", "Notepad++", "Paint Tool", "Acme", "Old Tool"];
        // Each name is searched as the start of a cell, "│ " then the name and a space; -1 would
        // mean a missing row.
        var positions = order.Select(name => output.ToString().IndexOf($"│ {name} ", StringComparison.Ordinal)).ToList();
        Assert.DoesNotContain(-1, positions);
        // Positions already in ascending order prove the rows appear in the listed order.
        Assert.Equal(positions.Order(), positions);
        Assert.Contains("│ Proton - Gold ", output.ToString());
    }

    [Fact]
    public async Task ReportHoldsSummaryChartAndRows()
    {
        var map = Sample();
        // Same call order as the main program: bars first, then the report.
        await Bars.GetBarsFromCompatMap(map);

        var path = await ResponsiveVisualGenerator.CreateAndWriteReportFromMap(map);

        // The report file lands in a .teleport folder under the user's home and is deleted by the
        // test.
        Assert.Equal(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".teleport"), Path.GetDirectoryName(path));
        var html = File.ReadAllText(path);
        File.Delete(path);
        Assert.Contains("<p>6/9 <span class=\"percentage\">(66%)</span> of currently installed programs will run on Linux</p>", html);
        // Labels and counts are parallel arrays in the order categories first appear in the map.
        // Old Tool's "No WineHQ entry found" comes first, then Hades' Proton - Gold, and so on to
        // Portal 2's Proton - Platinum. Acme adds to the first count and Audacity to Native,
        // giving 2 for each.
        Assert.Contains("labels: [\"No WineHQ entry found\",\"Proton - Gold\",\"Wine - Platinum\",\"Native\",\"Wine - Garbage\",\"(May work via yabridge)\",\"Proton - Platinum\"]", html);
        Assert.Contains("data: [2,1,1,2,1,1,1]", html);
        Assert.Contains("type: \"doughnut\"", html);
        // Native and yabridge rows link to "#". Proton rows link to a protondb.com search, and
        // Wine and no-entry rows to an alternativeto.net one.
        Assert.Contains("<tr data-status=\"Native\"><td>Zed</td><td><a class=\"text-success\" href=\"#\" target=\"_blank\">Native</a></td></tr>", html);
        Assert.Contains("<td>Hades</td><td><a class=\"text-warning\" href=\"https://www.google.com/search?q=Hades+linux+site%3Aprotondb.com\" target=\"_blank\">Proton - Gold</a>", html);
        Assert.Contains("<td>Serum</td><td><a class=\"text-warning\" href=\"#\" target=\"_blank\">(May work via yabridge)</a>", html);
        Assert.Contains("<td>Notepad++</td><td><a class=\"text-info\" href=\"https://www.google.com/search?q=Notepad%2B%2B+linux+site%3Aalternativeto.net\" target=\"_blank\">Wine - Platinum</a>", html);
        // The cell text is HTML-encoded, while the link percent-encodes the name, spaces as %20,
        // before the literal "+linux+site" part.
        Assert.Contains("<td>Acme &lt;b&gt;Labels&lt;/b&gt; &amp; Co</td><td><a class=\"text-danger\" href=\"https://www.google.com/search?q=Acme%20%3Cb%3ELabels%3C%2Fb%3E%20%26%20Co+linux+site%3Aalternativeto.net\" target=\"_blank\">No WineHQ entry found</a>", html);
        // No template placeholder may be left unreplaced.
        Assert.DoesNotMatch(@"\{(summaryInfo|chartDataJson|programTableRows)\}", html);
    }

    [Fact]
    public async Task EmptyMapGivesNoneOfNone()
    {
        var (_, barsText) = await Bars.GetBarsFromCompatMap(new CompatibilityMap());
        var path = await ResponsiveVisualGenerator.CreateAndWriteReportFromMap(new CompatibilityMap());
        var html = File.ReadAllText(path);
        File.Delete(path);

        Assert.Equal("0/0 (0%) of currently installed programs will run on Linux.", barsText);
        Assert.Contains("<p>0/0 <span class=\"percentage\">(0%)</span> of currently installed programs will run on Linux</p>", html);
    }

    [Fact]
    public void AboutShowsTheVersion()
    {
        var output = ConsoleCapture.Run(Meta.ShowAbout);

        Assert.Contains("/\\/\\", output);
        // The version line is expected to end with \r\n.
        Assert.Contains("    v3.0.6\r\n", output);
    }
}
