/*
 * Downloads a search results page for a query over HTTP and scrapes it with AngleSharp into a
 * SearchResult. SearchAsync builds the URL, fetches the HTML and hands it to ParseSearchResult.
 * Any exception during download or parsing is logged and turned into an empty SearchResult, so
 * callers get a value instead of an exception. Parsing first requires the main results block, then
 * reads organic results, an optional side card, suggestion links and related-search links by CSS
 * selector, each part optional.
 */
using System.Net.Http.Json;
using System.Text.Json;
using AngleSharp;
using AngleSharp.Html.Parser;

namespace Teleport.Web;

public static class Searcher
{
    private static readonly string YahooSearchUrl = "https://sg.search.yahoo.com/search?q=";

    public static async Task<SearchResult> SearchAsync(string query)
    {
        using var client = new HttpClient();
        try
        {
            // Escaping keeps the whole query inside the q parameter, so "a b&c" is sent as
            // "a%20b%26c" rather than breaking into extra parameters.
            var Response = await client.GetStringAsync(YahooSearchUrl + Uri.EscapeDataString(query));
            return ParseSearchResult(Response);
        }
        catch (Exception e)
        {
            Exceptions.Logger.LogError("Issue in general search", e, "");
            return new SearchResult();
        }
    }

    private static SearchResult ParseSearchResult(string html)
    {
        var parser = new HtmlParser();
        var document = parser.ParseDocument(html);

        // Collections and the card dictionary are created up front so the loops below can call Add
        // and index Card without null checks.
        var result = new SearchResult
        {
            Pages = [],
            RelatedSearches = [],
            AlsoTry = [],
            Card = new Dictionary<string, object?>()
        };

        // The selector needs one element carrying both classes; if the page layout differs,
        // nothing else is read.
        var searchResults = document.QuerySelector(".reg.searchCenterMiddle");
        if (searchResults is null)
        {
            Exceptions.Logger.LogError("Content was empty, returning blank SearchResult", null, "");
            // A fresh SearchResult is returned here, not the partly built one above, so the card
            // and link sections are skipped entirely.
            return new SearchResult(); // Return empty result if no results found
        }

        foreach (var item in searchResults.QuerySelectorAll(".dd.algo.algo-sr"))
        {
            // Every matched result is added even when its title or abstract is missing; those
            // fields are then left unset.
            var pageResult = new PageResult();

            var titleLink = item.QuerySelector("div.compTitle h3 a");
            if (titleLink != null)
            {
                pageResult.Title = titleLink.TextContent.Trim();
                pageResult.Link = titleLink.GetAttribute("href");
            }

            var abstractText = item.QuerySelector(".compText.aAbs p");
            if (abstractText != null)
            {
                pageResult.Text = abstractText.TextContent.Trim();
            }

            result.Pages.Add(pageResult);
        }

        var cardSection = document.QuerySelector(".cardReg.searchRightTop");

        if (cardSection != null)
        {
            var img = cardSection.QuerySelector("img");
            if (img != null)
            {
                var imageUrl = img.GetAttribute("src");
                if (!string.IsNullOrEmpty(imageUrl))
                {
                    // Only a non-empty src is stored, so an empty attribute leaves no "image" key.
                    result.Card["image"] = imageUrl;
                }
            }

            var heading = cardSection.QuerySelector("p.pl-15.pr-10 span");
            if (heading != null)
            {
                result.Card["heading"] = heading.TextContent.Trim();
            }

            var compText = cardSection.QuerySelector("div.compText p");
            if (compText != null)
            {
                result.Card["text"] = compText.TextContent.Trim();

                var source = compText.QuerySelector("a");
                if (source != null)
                {
                    var sourceUrl = source.GetAttribute("href");
                    // The source is stored as a nested dictionary with "link" and "text", and only
                    // when the href is non-empty.
                    if (!string.IsNullOrEmpty(sourceUrl) && result.Card != null && !result.Card.ContainsKey("source"))
                        result.Card["source"] = new Dictionary<string, string>
                        {
                            { "link", sourceUrl },
                            { "text", source.TextContent.Trim() }
                        };
                }
            }
        }

        // Suggestion links come from the top card list; each anchor becomes one AlsoTry entry in
        // page order.
        var alsoTry = document.QuerySelectorAll("ol.cardReg.searchTop .compDlink li span a");
        foreach (var suggestion in alsoTry)
        {
            result.AlsoTry.Add(new AlsoTry
            {
                Link = suggestion.GetAttribute("href"),
                Text = suggestion.TextContent.Trim()
            });
        }

        // Related searches are the anchors in the footer table cells, kept in document order.
        var relatedSearches = document.QuerySelectorAll("ol.scf.reg.searchCenterFooter tbody tr td a");
        foreach (var relatedSearch in relatedSearches)
        {
            result.RelatedSearches.Add(new RelatedSearch
            {
                Link = relatedSearch.GetAttribute("href"),
                Text = relatedSearch.TextContent.Trim()
            });
        }

        return result;
    }
}
