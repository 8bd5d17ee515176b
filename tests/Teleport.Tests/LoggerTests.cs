/*
 * Checks that Logger.ShowAllErrors, with console output captured, prints the info entry with its
 * exception message. It also checks for the error title and message wrapped in ANSI red and reset
 * codes, a MAININFO line with the message, and the prompt to report the issue.
 */
using Teleport.Exceptions;

namespace Teleport.Tests;

public class LoggerTests
{
    [Fact]
    public void ShowAllErrorsPrintsInfosErrorsAndTheReportPrompt()
    {
        Logger.LogInfo("Skipping start menu entries", new IOException("no folder"));
        Logger.LogVerboseError("main", "Error in main", new InvalidOperationException("broken"));

        var output = ConsoleCapture.Run(Logger.ShowAllErrors);

        Assert.Contains("Infos:", output);
        Assert.Contains("Skipping start menu entries\nException message: no folder", output);
        Assert.Contains("\x1b[31mError in main: broken\x1b[0m", output);
        Assert.Contains("MAININFO (Message): broken", output);
        Assert.Contains("Report the whole error message here", output);
        Assert.Contains("The red text should be the title of the issue.", output);
    }
}
