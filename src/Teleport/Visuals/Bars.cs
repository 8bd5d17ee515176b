/*
 * Turns a compatibility map into a Spectre.Console bar chart and returns it together with the text
 * the bar generator produced.
 */
using Spectre.Console;
using Teleport.Models;
using Teleport.Visuals.Internals;

namespace Teleport.Visuals;

internal static class Bars
{
    internal static async Task<Tuple<BarChart, string>> GetBarsFromCompatMap(CompatibilityMap map)
    {
        var Bars = new BarChart();
        var Generation = await BarGenerator.GenerateBars(map);

        // Bars with zero or negative values are left out of the chart.
        foreach (var Bar in Generation.Item1) if (Bar.Value > 0) Bars.AddItem(Bar);

        return new Tuple<BarChart, string>(Bars, Generation.Item2);
    }
}
