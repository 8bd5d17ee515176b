/*
 * Turns a compatibility map into a Spectre.Console breakdown chart plus the horizon generator's
 * text, following the same path as the bar chart builder.
 */
using Spectre.Console;
using Teleport.Models;
using Teleport.Visuals.Internals;

namespace Teleport.Visuals;

internal static class HorizontalSummary
{
    internal static async Task<Tuple<BreakdownChart, string>> GetHSummaryFromMap(CompatibilityMap map)
    {
        var summary = new BreakdownChart();

        var (horizons, text) = await HorizonGenerator.GenerateHorizons(map);

        // Only horizons with a positive value become chart segments; the rest are dropped.
        foreach (var horizon in horizons)
            if (horizon.Value > 0)
                summary.AddItem(horizon);

        return new Tuple<BreakdownChart, string>(summary, text);
    }
}
