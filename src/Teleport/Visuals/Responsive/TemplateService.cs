/*
 * Turns Spectre markup status text into a UIViewableState for the HTML report. It strips the
 * bracketed tags, chooses a Bootstrap-style color class from words found in the markup, and builds
 * a search link.
 */
using System.Text.RegularExpressions;

namespace Teleport.Visuals.Responsive;

internal static partial class TemplateService
{
    internal static UIViewableState ConvertMarkupToWeb(string spectreMarkup, string name, string searchMethod)
    {
        var link = "#";
        // Example: name "Foo Bar" with "protondb.com" gives q=Foo%20Bar+linux+site%3Aprotondb.com.
        if (name.Length > 0) link = $"https://www.google.com/search?q={Uri.EscapeDataString(name)}+linux+site%3A{searchMethod}";
        
        return new UIViewableState
        {
            State = SpectreRemoval().Replace(spectreMarkup, string.Empty),
            Color = MapColor(spectreMarkup),
            LinkForAlternativeSearch = link
        };
    }

    private static string MapColor(string inputMarkup)
    {
        inputMarkup = inputMarkup.ToLower();
        // The checks run in order, so markup containing both "red" and "gold" maps to danger.
        if (inputMarkup.Contains("red")) return "danger";
        if (inputMarkup.Contains("yellow") || inputMarkup.Contains("gold")) return "warning";
        if (inputMarkup.Contains("green")) return "success";
        if (inputMarkup.Contains("platinum")) return "info";
        if (inputMarkup.Contains("silver")) return "dark";
        return "secondary";
    }

    /// <summary>
    /// Removes every bracketed span, so "[green]Native[/]" becomes "Native".
    /// </summary>
    [GeneratedRegex(@"\[[^\]]*\]")]
    private static partial Regex SpectreRemoval();
}

/// <summary>
///     Used to simplify usage & attributes of the spectre console / bootstrap color codes
/// </summary>
internal sealed class UIViewableState
{
    internal required string State { get; set; }
    internal required string Color { get; set; }
    internal required string LinkForAlternativeSearch { get; set; }

    public override string ToString()
    {
        // Color becomes a class such as "text-success".
        return $"<a class=\"text-{Color}\" href=\"{LinkForAlternativeSearch}\" target=\"_blank\">{State}</a>";
    }
}
