/*
 * Counts a CompatibilityMap's programs into thirteen fixed categories and turns them into
 * Spectre.Console breakdown-chart items plus a summary sentence. Each pair raises the overall
 * total and then, according to its status type and rating, at most one category counter. The
 * metrics are then added in a fixed order, each with a label and a console color. Their labels are
 * the same strings ResponsiveVisualGenerator uses as keys. The work is synchronous and is returned
 * as an already completed task.
 */
using Spectre.Console;
using Teleport.Models;
using Teleport.Models.Ratings;

namespace Teleport.Visuals.Internals;

internal static class HorizonGenerator
{
    /// <summary>
    ///     Generates a list of HorizonMetric objects based on the provided CompatibilityMap.
    /// </summary>
    /// <param name="map">A map of programs and their compatibility status</param>
    /// <returns>A list of HorizonMetric objects ready for display, with a summary text.</returns>
    internal static Task<Tuple<List<HorizonMetric>, string>> GenerateHorizons(CompatibilityMap map)
    {
        var metrics = new List<HorizonMetric>();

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

        // Parse the provided map and classify each program.
        foreach (var pair in map.GetCompatibilityPairs())
        {
            // Every pair is counted here, including ones that land in no bucket (a Wine pair with
            // no rating, or a Proton rating not listed below), so the buckets can sum to less than
            // the total.
            totalApplications++;
            switch (pair.State.Type)
            {
                // Flatpak programs share the Native bucket.
                case StatusType.NATIVE:
                case StatusType.FLATPAK:
                    nativeCount++;
                    break;
                case StatusType.PROTON:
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
                        // WineRating.None is not handled
                    }

                    break;
                // Every other status type is counted as having no WineHQ entry.
                default:
                    noWineCount++;
                    break; // Handles all other status types
            }
        }

        // Create HorizonMetric objects for each classification
        metrics.Add(new HorizonMetric { Label = "Native", Value = nativeCount, Color = Color.Green });
        // The order of these Add calls is the order the chart shows its segments.
        metrics.Add(new HorizonMetric { Label = "Proton - Platinum", Value = platinumProtonCount, Color = Color.Cyan3 });
        metrics.Add(new HorizonMetric { Label = "Proton - Gold", Value = goldProtonCount, Color = Color.Gold1 });
        metrics.Add(new HorizonMetric { Label = "Proton - Silver", Value = silverProtonCount, Color = Color.Silver });
        metrics.Add(new HorizonMetric
            { Label = "Proton - Bronze", Value = bronzeProtonCount, Color = Color.SandyBrown });
        metrics.Add(new HorizonMetric
        {
            Label = "(May work via yabridge)", Value = yabridgeCount, Color = Color.SandyBrown
        });
        metrics.Add(new HorizonMetric { Label = "Wine - Platinum", Value = platinumWineCount, Color = Color.Cyan3 });
        metrics.Add(new HorizonMetric { Label = "Wine - Gold", Value = goldWineCount, Color = Color.Gold1 });
        metrics.Add(new HorizonMetric { Label = "Wine - Silver", Value = silverWineCount, Color = Color.Silver });
        metrics.Add(new HorizonMetric { Label = "Wine - Bronze", Value = bronzeWineCount, Color = Color.SandyBrown });
        metrics.Add(new HorizonMetric { Label = "Wine - Garbage", Value = garbageWineCount, Color = Color.Red });
        metrics.Add(new HorizonMetric { Label = "Proton - Borked", Value = borkedProtonCount, Color = Color.Red });
        metrics.Add(new HorizonMetric { Label = "No WineHQ entry found", Value = noWineCount, Color = Color.Red3 });

        // Calculate and set the final text using overall totals
        var totalCompatible = totalApplications - (borkedProtonCount + garbageWineCount + noWineCount);
        // Only borked, garbage and no-entry programs count as incompatible, so pairs left out of
        // every bucket still count as compatible. Example: 10 programs with 2 borked, 1 garbage
        // and 1 no-entry give "6/10".
        var text =
            $"{totalCompatible}/{totalApplications} of currently installed programs will run on Linux.";
        // No awaiting happens, so the result is wrapped in a completed task.
        return Task.FromResult(new Tuple<List<HorizonMetric>, string>(metrics, text));
    }
}

/// <summary>
/// Implements IBreakdownChartItem so a list of these can be fed straight to a Spectre breakdown
/// chart; Value holds the category count.
/// </summary>
public sealed class HorizonMetric : IBreakdownChartItem
{
    public required string Label { get; set; }
    public double Value { get; set; }
    public Color Color { get; set; }
}
