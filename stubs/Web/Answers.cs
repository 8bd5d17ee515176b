// Stand-in for the web that Teleport reaches: what each address answers, worked out from the data
// beside this file (pages.json, reports.json, flatpaks.json) and this machine's dpkg database.
using System.Formats.Tar;
using System.IO.Compression;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Web;

internal sealed record Answer(int Status, string ContentType, byte[] Body);

internal static class Answers
{
    private static readonly string DataDirectory = AppContext.BaseDirectory;
    private static readonly List<Page> Pages =
        JsonSerializer.Deserialize<List<Page>>(File.ReadAllText(Path.Combine(DataDirectory, "pages.json")), JsonSerializerOptions.Web)!;
    private static readonly JsonDocument Reports = JsonDocument.Parse(File.ReadAllText(Path.Combine(DataDirectory, "reports.json")));
    private static readonly Answer NotFound = new(404, "text/plain", Encoding.UTF8.GetBytes("Not found"));

    internal static Answer For(string host, string target)
    {
        var uri = new Uri($"https://{host}{target}");
        var query = HttpUtility.ParseQueryString(uri.Query);
        if (host.Equals("sg.search.yahoo.com", StringComparison.OrdinalIgnoreCase) && uri.AbsolutePath == "/search")
            return Html(SearchPage(query["q"] ?? string.Empty));
        if (host.Equals("packages.debian.org", StringComparison.OrdinalIgnoreCase) && uri.AbsolutePath == "/search")
            return Html(IsDebianPackage(query["keywords"] ?? string.Empty)
                ? "<h2>Exact hits</h2>" : "<p>Sorry, your search gave no results</p>");
        if (host.Equals("www.protondb.com", StringComparison.OrdinalIgnoreCase) && uri.AbsolutePath.StartsWith("/api/v1/reports/summaries/"))
            return ProtonSummary(Path.GetFileNameWithoutExtension(uri.AbsolutePath));
        if (uri.AbsolutePath.EndsWith(".tar.gz"))
            return new Answer(200, "application/gzip", ReportsArchive());
        if (uri.AbsolutePath.EndsWith("flatpaks.json"))
            return new Answer(200, "application/json", File.ReadAllBytes(Path.Combine(DataDirectory, "flatpaks.json")));

        var page = Pages.FirstOrDefault(page => SameAddress(new Uri(page.Link), uri));
        return page == null ? NotFound
            : Html($"<h1>{WebUtility.HtmlEncode(page.Title)}</h1><p>{WebUtility.HtmlEncode(page.Text)}</p>", page.Title);
    }

    private static string SearchPage(string query)
    {
        var words = query.ToLowerInvariant().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        var items = Pages
            .Where(page => words.All(word => $"{page.Title} {page.Link} {page.Text}".Contains(word, StringComparison.OrdinalIgnoreCase)))
            .Select(page => "<li><div class=\"dd algo algo-sr\">" +
                            $"<div class=\"compTitle\"><h3><a href=\"{WebUtility.HtmlEncode(page.Link)}\">{WebUtility.HtmlEncode(page.Title)}</a></h3></div>" +
                            $"<div class=\"compText aAbs\"><p>{WebUtility.HtmlEncode(page.Text)}</p></div></div></li>");
        return $"<ol class=\"reg searchCenterMiddle\">{string.Concat(items)}</ol>";
    }

    private static bool IsDebianPackage(string name) =>
        File.Exists("/var/lib/dpkg/status") && File.ReadLines("/var/lib/dpkg/status").Contains($"Package: {name}");

    // ProtonDB's tier from the share of "yes" verdicts among an app's reports.
    private static Answer ProtonSummary(string appId)
    {
        var verdicts = Reports.RootElement.EnumerateArray()
            .Where(report => report.GetProperty("app").GetProperty("steam").GetProperty("appId").ToString() == appId)
            .Select(report => report.GetProperty("responses").TryGetProperty("verdict", out var verdict) ? verdict.GetString() : null)
            .ToList();
        if (verdicts.Count == 0)
            return NotFound;

        double share = verdicts.Count(verdict => verdict == "yes") / (double)verdicts.Count;
        string tier = share >= 0.9 ? "platinum" : share >= 0.7 ? "gold" : share >= 0.5 ? "silver" : share > 0 ? "bronze" : "borked";
        // The summary carries only tier and total, while ProtonDB's own summaries also hold fields
        // such as score and confidence.
        var summary = JsonSerializer.Serialize(new { tier, total = verdicts.Count }, new JsonSerializerOptions { WriteIndented = true });
        return new Answer(200, "application/json", Encoding.UTF8.GetBytes(summary));
    }

    private static byte[] ReportsArchive()
    {
        using var archive = new MemoryStream();
        using (var gzip = new GZipStream(archive, CompressionLevel.Optimal))
        using (var tar = new TarWriter(gzip, TarEntryFormat.Ustar))
        using (var reports = File.OpenRead(Path.Combine(DataDirectory, "reports.json")))
            tar.WriteEntry(new UstarTarEntry(TarEntryType.RegularFile, "reports_piiremoved.json") { DataStream = reports });
        return archive.ToArray();
    }

    private static bool SameAddress(Uri link, Uri asked) =>
        link.Host.Equals(asked.Host, StringComparison.OrdinalIgnoreCase) &&
        link.PathAndQuery.TrimEnd('/') == asked.PathAndQuery.TrimEnd('/');

    private static Answer Html(string body, string title = "Search") =>
        new(200, "text/html; charset=utf-8",
            Encoding.UTF8.GetBytes($"<!DOCTYPE html><html><head><title>{WebUtility.HtmlEncode(title)}</title></head><body>{body}</body></html>"));


    private sealed record Page(string Link, string Title, string Text);
}
