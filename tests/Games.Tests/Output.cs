using System;
using System.IO;
using Xunit;

/// <summary>What a play prints to standard output, where the engine prints the exceptions it catches: none may appear.</summary>
static class Output
{
    public static string Logged(Action<StringWriter> play)
    {
        StringWriter log = new StringWriter();
        TextWriter console = Console.Out;
        Console.SetOut(log);
        try
        {
            play(log);
        }
        finally
        {
            Console.SetOut(console);
        }
        Assert.DoesNotContain("Exception", log.ToString());
        return log.ToString();
    }

    public static string Logged(Action play) => Logged(_ => play());
}
