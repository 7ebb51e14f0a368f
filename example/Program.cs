// The start: builds the scenes as Unity would load them and plays typed commands from stdin.
// The game starts at the first command that is not "cloud" (cloud lines before it are another
// device's progress, there before the game opens).
using System;
using System.Collections.Generic;

public static class Program
{
    public static void Main(string[] args)
    {
        try
        {
            Options.Parse(args);
        }
        catch (Exception e) when (e is ArgumentException || e is KeyNotFoundException || e is IndexOutOfRangeException)
        {
            Console.WriteLine("usage: [--platform desktop|android|ios|tvos] [--test] [--coins] [--premium] [--no-revive] [--data DIR]");
            return;
        }

        var host = new Host();
        string line;
        while (!host.IsOver && null != (line = Console.ReadLine()))
        {
            line = line.Trim();
            if (!host.IsStarted && !line.StartsWith("cloud"))
            {
                host.Start(args);
            }

            if (Console.IsInputRedirected && line.Length > 0)
            {
                Console.WriteLine("> " + line);
            }

            string answer = host.Run(line);
            if (answer.Length > 0)
            {
                Console.WriteLine(answer);
            }
        }

        if (!host.IsStarted)
        {
            host.Start(args);
        }
    }
}
