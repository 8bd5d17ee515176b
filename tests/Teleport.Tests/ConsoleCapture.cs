// The program's state is static (Logger, Constants, Console): tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Teleport.Tests;

internal static class ConsoleCapture
{
    internal static string Run(Action action)
    {
        var previous = Console.Out;
        var writer = new StringWriter();
        Console.SetOut(writer);
        try
        {
            action();
        }
        finally
        {
            // This is in finally so that an action that throws does not leave later output going
            // into this writer.
            Console.SetOut(previous);
        }
        return writer.ToString();
    }
}
