/*
 * Holds one search answer as plain settable data: result pages with a title, link and text,
 * related searches and also-try suggestions as link and text pairs, and a card of named values;
 * the lists start null until set.
 */
namespace Teleport.Web;

public sealed class SearchResult
{
    public List<PageResult> Pages { get; set; } = null!;
    public List<RelatedSearch> RelatedSearches { get; set; } = null!;
    public List<AlsoTry> AlsoTry { get; set; } = null!;
    public Dictionary<string, object?> Card { get; set; } = null!;
}

public sealed class PageResult
{
    public string? Title { get; set; }
    public string? Link { get; set; }
    public string? Text { get; set; }
}

public sealed class AlsoTry
{
    public string? Link { get; set; }
    public string? Text { get; set; }
}

public sealed class RelatedSearch
{
    public string? Link { get; set; }
    public string? Text { get; set; }
}
