/*
 * Builds an HTML compatibility report for every program and writes it under .teleport in the
 * user's home directory, returning the file path. Each pair is mapped to a display label by
 * GetOrderKey. Those labels drive the chart data, with counts per label and colors from
 * statusColorMap, and the table's row order through statusOrder. An embedded HTML template is
 * loaded and its {programTableRows}, {chartDataJson} and {summaryInfo} placeholders are replaced.
 * The summary figures come from Constants, not from the map passed in.
 */
using System.Net;
using System.Reflection;
using Teleport.Classification;
using Teleport.Exceptions;
using Teleport.Models;
using Teleport.Models.Ratings;

namespace Teleport.Visuals.Responsive;

internal static class ResponsiveVisualGenerator
{
    /// <summary>
    /// Keys must match GetOrderKey's labels exactly; a label missing here is drawn in the default
    /// gray.
    /// </summary>
    private static readonly Dictionary<string, string> statusColorMap = new()
    {
        { "Native", "#4fb95f" }, // Green
        { "Proton - Platinum", "#bae1e6" }, // Cyan
        { "Proton - Gold", "#FFA500" }, // Gold (Orange)
        { "Proton - Silver", "#d4cfcf" }, // Silver
        { "Proton - Bronze", "#7a560f" }, // SandyBrown
        { "(May work via yabridge)", "#e3b975" }, // SandyBrown
        { "Wine - Platinum", "#bae1e6" }, // Cyan
        { "Wine - Gold", "#FFA500" }, // Gold (Orange)
        { "Wine - Silver", "#d4cfcf" }, // Silver
        { "Wine - Bronze", "#7a560f" }, // SandyBrown
        { "Wine - Garbage", "#e90000" }, // Red
        { "Proton - Borked", "#e90000" }, // Red
        { "No WineHQ entry found", "#e90000" } // Red
    };

    internal static async Task<string> CreateAndWriteReportFromMap(CompatibilityMap cmap)
    {
        var pairs = cmap.GetCompatibilityPairs();

        // Groups appear in order of first occurrence in the pairs, not in statusOrder. Labels,
        // counts and colors are all joined from this one list, so their positions line up.
        var statusCounts = pairs
            .GroupBy(pair => GetOrderKey(pair.State))
            .Select(group => new { StatusType = group.Key.ToString(), Count = group.Count() })
            .ToList();

        var labels = string.Join(",", statusCounts.Select(data => $"\"{data.StatusType}\""));
        var dataPoints = string.Join(",", statusCounts.Select(data => data.Count));
        var backgroundColors = string.Join(",", statusCounts.Select(data => GetBackgroundColor(data.StatusType)));

        // Written as a JavaScript object literal with unquoted keys rather than strict JSON, and
        // pasted into the template text as is.
        var chartDataJson = $@"
            {{
                labels: [{labels}],
                datasets: [{{
                    data: [{dataPoints}],
                    backgroundColor: [{backgroundColors}]
                }}]
            }}";

        // Every label GetOrderKey can return must be a key here, or the indexer below throws
        // KeyNotFoundException. Only the relative order of the numbers matters.
        var statusOrder = new Dictionary<string, int>
        {
            { "Native", 0 },
            { "Proton - Platinum", 2 },
            { "Proton - Gold", 3 },
            { "Proton - Silver", 4 },
            { "Proton - Bronze", 5 },
            { "(May work via yabridge)", 6 },
            { "Wine - Platinum", 7 },
            { "Wine - Gold", 8 },
            { "Wine - Silver", 9 },
            { "Wine - Bronze", 10 },
            { "Wine - Garbage", 11 },
            { "Proton - Borked", 12 },
            { "No WineHQ entry found", 13 }
        };
        
        // OrderBy is stable, so programs within one status keep their original order.
        var transformedData = pairs.OrderBy(pair => statusOrder[GetOrderKey(pair.State)]).ToList();
        var tableRows = new List<string>();
        foreach (var ele in transformedData)
        {
            // Status is matched on its lowercased text. Native and yabridge rows keep an empty
            // name, which makes ConvertMarkupToWeb give them a "#" link.
            var supplied = ele.State.ToString().ToLower();
            var name = string.Empty;
            var searchEngine = "";
            if (supplied.Contains("wine - ") || supplied.Contains("no winehq entry found"))
            {
                name = ele.Name;
                searchEngine = "alternativeto.net";
            }
            else  if (supplied.Contains("proton - "))
            {
                name = ele.Name;
                searchEngine = "protondb.com";
            }
            // The returned UIViewableState is interpolated into the row through its ToString,
            // which renders the status as an anchor.
            var transformed = TemplateService.ConvertMarkupToWeb(ele.State.ToString(), name, searchEngine);
            tableRows.Add(
                $"<tr data-status=\"{GetOrderKey(ele.State)}\"><td>{WebUtility.HtmlEncode(ele.Name)}</td><td>{transformed}</td></tr>");
        }

        var programTableRows = string.Join("", tableRows);

        var template = GetTemplateResource("Teleport.Resources.Templates.mainui.html")
            .Replace("{programTableRows}", programTableRows)
            .Replace("{chartDataJson}", chartDataJson);
                
        // The divisor is at least 1, so a zero total yields 0% instead of a division error.
        var percentage = (Constants.CurrentCompat * 100) / Math.Max(1, Constants.CurrentTotal);
        var content = $"{Constants.CurrentCompat}/{Constants.CurrentTotal} " +
                      $"<span class=\"percentage\">({percentage}%)</span> of currently installed programs will run on Linux";
        
        template = template.Replace("{summaryInfo}", content);
        
        // Define the directory path (in the user's home directory)
        var userHome = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
        var teleportDirPath = Path.Combine(userHome, ".teleport");
        
        // The directory is created on first use, before any report file is written.
        if (!Directory.Exists(teleportDirPath)) Directory.CreateDirectory(teleportDirPath);
        
        // Create tpreport-(yyyy-MM-dd-HH-mm-ss).html
        var reportFileName = DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss");
        // The name has a resolution of one second, and WriteAllTextAsync replaces an existing
        // file, so two reports in the same second share one file.
        var filePath = Path.Combine(teleportDirPath, $"tpreport-{reportFileName}.html");

        await File.WriteAllTextAsync(filePath, template);
        return filePath;
    }
    
    private static string GetBackgroundColor(string statusType)
    {
        // The color is wrapped in double quotes so it can be placed directly into the JavaScript
        // array.
        if (statusColorMap.TryGetValue(statusType, out var color)) return $"\"{color}\"";

        return "\"#C9CBCF\""; // Default Gray
    }

    /// <summary>
    /// If the resource is absent, an empty string is returned, so the placeholder replacements do
    /// nothing and an empty report is written.
    /// </summary>
    private static string GetTemplateResource(string resourceName)
    {
        var assembly = Assembly.GetExecutingAssembly();
        using Stream? stream = assembly.GetManifestResourceStream(resourceName);
        if (stream is not null)
        {
            using (var reader = new StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }
        
        Logger.LogError("Template resource was null", null, "");
        return string.Empty;
    }

    /// <summary>
    /// Wine without a listed rating, Proton with an unlisted rating and any other status type all
    /// fall into "No WineHQ entry found".
    /// </summary>
    private static string GetOrderKey(Status status)
    {
        return status.Type switch
        {
            StatusType.NATIVE => "Native",
            StatusType.FLATPAK => "Native",// closest thing to an actual native Linux application (aka no wine)
            StatusType.WINE => status.WineRating switch
            {
                WineRating.Platinum => "Wine - Platinum",
                WineRating.Gold => "Wine - Gold",
                WineRating.Silver => "Wine - Silver",
                WineRating.Bronze => "Wine - Bronze",
                WineRating.Garbage => "Wine - Garbage",
                _ => "No WineHQ entry found"
            },
            StatusType.PROTON => status.ProtonRating switch
            {
                ProtonRating.Platinum => "Proton - Platinum",
                ProtonRating.Gold => "Proton - Gold",
                ProtonRating.Silver => "Proton - Silver",
                ProtonRating.Bronze => "Proton - Bronze",
                ProtonRating.Borked => "Proton - Borked",
                _ => "No WineHQ entry found"
            },
            StatusType.YABRIDGE => "(May work via yabridge)",
            _ => "No WineHQ entry found"
        };
    }
}
