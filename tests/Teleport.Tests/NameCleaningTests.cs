/*
 * Pins down the name cleaners with fixed input and expected output pairs.
 */
using Teleport.Filters;

namespace Teleport.Tests;

public class NameCleaningTests
{
    [Fact]
    public void ExceptionalsPurgeVersionsAndUninstallerWords()
    {
        Assert.Equal("Python 3.12", Exceptionals.PurgePython("Python 3.12.1 (64-bit)"));
        Assert.Equal("Pythonista", Exceptionals.PurgePython(" Pythonista "));
        // Only the uninstaller word is cut, so the space before it stays: "Audacity Uninstaller"
        // gives "Audacity ".
        Assert.Equal("Audacity ", Exceptionals.PurgeUninstaller("Audacity Uninstaller"));
        Assert.Equal("Steam ", Exceptionals.PurgeUninstaller("Steam Uninstall"));
        Assert.Equal("Qt", Exceptionals.PurgeQtVersion("Qt 6.5.2"));
        // A longer Qt name keeps its number and loses only the trailing space, unlike the bare "Qt
        // 6.5.2".
        Assert.Equal("Qt Creator 12", Exceptionals.PurgeQtVersion("Qt Creator 12 "));
    }

    [Fact]
    public void TextsRemoveBracketsNonAsciiAndVersions()
    {
        Assert.Equal("7-Zip 23.01", Texts.RemoveBrackets("7-Zip 23.01 (x64)"));
        Assert.Equal("Paint.NET", Texts.RemoveBrackets("Paint.NET"));
        // Non-ASCII characters are dropped without replacement: "é" and "™" vanish.
        Assert.Equal("Caf Tool", Texts.RemoveNonAscii("Café Tool™"));
        Assert.Equal("Blender", Texts.RemoveVersionNumber("Blender 4.1.0"));
        // A lone integer inside a name survives, while the trailing dotted version of "Blender
        // 4.1.0" goes with its space.
        Assert.Equal("Blender 4 Studio", Texts.RemoveVersionNumber("Blender 4 Studio"));
    }

    [Fact]
    public void RemoveEntriesContainingSubstringsDropsEveryMatch()
    {
        var kept = Texts.RemoveEntriesContainingSubstrings(["Audio Driver Pack", "GIMP", "Realtek HD"], ["Driver", "Realtek"]);

        Assert.Equal(["GIMP"], kept);
    }
}
