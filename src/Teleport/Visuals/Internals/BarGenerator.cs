using Spectre.Console;
using Teleport.Classification;
using Teleport.Models;
using Teleport.Models.Ratings;

namespace Teleport.Visuals.Internals;

internal static class BarGenerator
{
    /// <summary>
    ///     Generates a list of BarMetric objects based on the provided CompatibilityMap.
    /// </summary>
    /// <param name="map">A map of programs and their compatibility status</param>
    /// <returns>A list of BarMetric objects ready for display, with a summary text.</returns>
    internal static Task<Tuple<List<BarMetric>, string>> GenerateBars(CompatibilityMap map)
    {
        // Produces one bar per category, always in the fixed order below, plus a summary line.
        // Categories with a zero count still get a bar.
        var metrics = new List<BarMetric>();

        // Initialize counters for each category and overall totals
        var nativeCount = 0;
        var platinumProtonCount = 0;
        var goldProtonCount = 0;
        var silverProtonCount = 0;
        var bronzeProtonCount = 0;
        var yabridgeCount = 0;
        var platinumWineCount = 0;
        var goldWineCount = 0;
        var silverWineCount = 0;
        var bronzeWineCount = 0;
        var garbageWineCount = 0;
        var borkedProtonCount = 0;
        var noWineCount = 0;
        var totalApplications = 0;

        // Parse the provided map and classify each program
        foreach (var pair in map.GetCompatibilityPairs())
        {
            totalApplications++;
            // Status types with no case here are counted in the total but in no bar.
            switch (pair.State.Type)
            {
                case StatusType.NATIVE:
                // Flatpak apps are counted as native.
                case StatusType.FLATPAK:
                    nativeCount++;
                    break;
                case StatusType.PROTON:
                    // Proton ratings not listed add to the total only, so the summary counts them
                    // as compatible.
                    switch (pair.State.ProtonRating)
                    {
                        case ProtonRating.Platinum:
                            platinumProtonCount++;
                            break;
                        case ProtonRating.Gold:
                            goldProtonCount++;
                            break;
                        case ProtonRating.Silver:
                            silverProtonCount++;
                            break;
                        case ProtonRating.Bronze:
                            bronzeProtonCount++;
                            break;
                        case ProtonRating.Borked:
                            borkedProtonCount++;
                            break;
                    }

                    break;
                case StatusType.YABRIDGE:
                    yabridgeCount++;
                    break;
                case StatusType.WINE:
                    switch (pair.State.WineRating)
                    {
                        case WineRating.Platinum:
                            platinumWineCount++;
                            break;
                        case WineRating.Gold:
                            goldWineCount++;
                            break;
                        case WineRating.Silver:
                            silverWineCount++;
                            break;
                        case WineRating.Bronze:
                            bronzeWineCount++;
                            break;
                        case WineRating.Garbage:
                            garbageWineCount++;
                            break;
                        case WineRating.None:
                            noWineCount++;
                            break;
                    }

                    break;
                // Programs with no status share the "No WineHQ entry found" bar with Wine programs
                // rated None.
                case StatusType.NONE:
                    noWineCount++;
                    break;
            }
        }

        // Create BarMetric objects for each classification
        metrics.Add(new BarMetric { Label = "[green]Native[/]", Value = nativeCount, Color = Color.Green });
        // The list order is the display order. The labels carry Spectre markup, so they must stay
        // valid markup.
        metrics.Add(new BarMetric
            { Label = "[cyan]Proton - Platinum[/]", Value = platinumProtonCount, Color = Color.Cyan3 });
        metrics.Add(new BarMetric { Label = "[gold1]Proton - Gold[/]", Value = goldProtonCount, Color = Color.Gold1 });
        metrics.Add(new BarMetric
            { Label = "[silver]Proton - Silver[/]", Value = silverProtonCount, Color = Color.Silver });
        metrics.Add(new BarMetric
            { Label = "[sandybrown]Proton - Bronze[/]", Value = bronzeProtonCount, Color = Color.SandyBrown });
        metrics.Add(new BarMetric
        {
            Label = "[sandybrown](May work via yabridge)[/]", Value = yabridgeCount, Color = Color.SandyBrown
        });
        metrics.Add(new BarMetric
            { Label = "[cyan]Wine - Platinum[/]", Value = platinumWineCount, Color = Color.Cyan3 });
        metrics.Add(new BarMetric { Label = "[gold1]Wine - Gold[/]", Value = goldWineCount, Color = Color.Gold1 });
        metrics.Add(new BarMetric { Label = "[silver]Wine - Silver[/]", Value = silverWineCount, Color = Color.Silver });
        metrics.Add(new BarMetric
            { Label = "[sandybrown]Wine - Bronze[/]", Value = bronzeWineCount, Color = Color.SandyBrown });
        metrics.Add(new BarMetric { Label = "[red]Wine - Garbage[/]", Value = garbageWineCount, Color = Color.Red });
        metrics.Add(new BarMetric { Label = "[red]Proton - Borked[/]", Value = borkedProtonCount, Color = Color.Red });
        metrics.Add(new BarMetric
            { Label = "[red3]No WineHQ entry found[/]", Value = noWineCount, Color = Color.Red3 });

        // Calculate and set the final text using overall totals
        var totalCompatible = totalApplications - (borkedProtonCount + garbageWineCount + noWineCount);
        // Only Borked, Garbage and no-entry programs count as incompatible. For example, 10
        // programs with 1 borked, 1 garbage and 2 with no entry give "6/10 (60%)". The division
        // truncates, so 2/3 shows 66%. Math.Max turns an empty map into "0/0 (0%)" instead of a
        // divide-by-zero.
        var text =
            $"{totalCompatible}/{totalApplications} ({totalCompatible * 100 / Math.Max(1, totalApplications)}%) of currently installed programs will run on Linux.";
        
        // The HTML report reads these for its summary, so this method must run first or the report
        // shows stale or zero figures.
        Constants.CurrentCompat = totalCompatible;
        Constants.CurrentTotal = totalApplications;
        
        return Task.FromResult(new Tuple<List<BarMetric>,string>(metrics, text));
    }
}

/// <summary>
/// Color is nullable here to match IBarChartItem.
/// </summary>
public sealed class BarMetric : IBarChartItem
{
    public required string Label { get; set; }
    public double Value { get; set; }
    public Color? Color { get; set; }
}
