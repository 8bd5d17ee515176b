using Teleport.Classification;
using Teleport.Classification.Groups;
using Teleport.Exceptions;
using Teleport.Local;
using Teleport.Models;
using Teleport.Models.Ratings;

namespace Teleport.Tests;

// These reach the web through the stand-in that stubs/with-web starts (the README's test command).
public class ClassificationTests
{
    public ClassificationTests()
    {
        // xUnit makes a new instance for each test, so setup runs once before every test.
        IODBSetupService.Go().GetAwaiter().GetResult();
    }

    [Fact]
    public async Task EveryBranchGivesItsStatusAndTheMapIsSaved()
    {
        // UseCached is static and outlives a test, so it is cleared first; otherwise
        // classification could read a map saved by an earlier test.
        Constants.UseCached = false;
        var expected = new (string Name, StatusType Type, ProtonRating? Proton, WineRating? Wine)[]
        {
            ("7-Zip 23.01", StatusType.NATIVE, null, null),           // common-native list
            ("Audacity 3.4.2", StatusType.FLATPAK, null, null),       // Flathub list
            ("Blender", StatusType.NATIVE, null, null),               // first search result's text
            ("Mullvad VPN", StatusType.NATIVE, null, null),           // the guessed homepage
            ("Hades", StatusType.PROTON, ProtonRating.Gold, null),    // ProtonDB summary
            ("ELDEN RING", StatusType.PROTON, ProtonRating.Silver, null), // scored from the reports
            ("GnuPG", StatusType.NATIVE, null, null),                 // Debian package
            ("FabFilter Pro-Q 3", StatusType.YABRIDGE, null, null),   // VST vendor
            ("Serum", StatusType.YABRIDGE, null, null),               // VST shop on the WineHQ page
            ("Notepad++", StatusType.WINE, null, WineRating.Platinum),
            ("Acme Label Designer", StatusType.WINE, null, WineRating.None),
        };
        var names = expected.Select(program => program.Name).ToList();
        // Only the input is lowercased, so the test passes only if the map names this entry
        // "Mullvad VPN".
        names[3] = "mullvad VPN";

        var map = await Classifier.ClassifyAllProgramsAsync(names);

        // The sequences are compared in order, so the map must keep the order the names were given
        // in.
        Assert.Equal(expected, map.GetCompatibilityPairs().Select(pair => (pair.Name, pair.State.Type, pair.State.ProtonRating, pair.State.WineRating)));
        // A full first run must leave UseCached set, and a second run must then give the same
        // states from the saved map.
        Assert.True(Constants.UseCached);
        var cached = await Classifier.ClassifyAllProgramsAsync(names);
        Assert.Equal(map.GetCompatibilityPairs().Select(pair => (pair.Name, pair.State.ToString())),
            cached.GetCompatibilityPairs().Select(pair => (pair.Name, pair.State.ToString())));
        Constants.UseCached = false;
    }

    [Fact]
    public async Task VstFolderIsSearchedAndOneFailingProgramLeavesTheRest()
    {
        Constants.UseCached = false;
        // Off Windows, VSTs' C:\Program Files\Common Files\VST\VST2 is one folder of that name here.
        var vst2Folder = Path.GetFullPath(@"C:\Program Files\Common Files\VST\VST2");
        Directory.CreateDirectory(vst2Folder);
        File.WriteAllText(Path.Combine(vst2Folder, "acme synth.dll"), "");
        try
        {
            Assert.True(VSTs.IsVstInstalled("Acme Synth"));

            // The VST2 search throws on a name with a slash; the scan cleans a name of non-ASCII letters to "".
            var map = await Classifier.ClassifyAllProgramsAsync(["Acme I/O Mixer", "", "7-Zip 23.01"]);

            // The name with a slash is dropped, while the empty name and 7-Zip are still
            // classified; the failure shows only in the logged errors.
            Assert.Equal(["", "7-Zip 23.01"], map.GetCompatibilityPairs().Select(pair => pair.Name));
            Assert.Contains(Logger.GetDebugInfo().Item1, error => error.StartsWith("Problem during overall program classification"));
        }
        finally
        {
            // This is in finally so that a failed assert does not leave the folder behind for
            // later tests.
            Directory.Delete(vst2Folder, true);
            Constants.UseCached = false;
        }
    }

    [Fact]
    public void ProtonStatusFromTheReports()
    {
        Assert.Equal(ProtonRating.Platinum, ProtonIdentificationService.GetProtonStatus("Portal 2"));
        Assert.Equal(ProtonRating.Borked, ProtonIdentificationService.GetProtonStatus("Destiny 2"));
        // A game with no reports gives Borked rather than an exception.
        Assert.Equal(ProtonRating.Borked, ProtonIdentificationService.GetProtonStatus("No Such Game"));
    }
}
