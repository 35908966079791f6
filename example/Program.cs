using System;
using System.IO;

public static class Program
{
    /// <summary>Plays the engine's part: the first argument is the folder for saves and settings.</summary>
    public static void Main(string[] args)
    {
        Session.Start(args.Length > 0 ? args[0] : Path.Combine(AppContext.BaseDirectory, "data"));
        Console.WriteLine(Session.Describe());

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            line = line.Split('#')[0].Trim();
            if (line == "")
                continue;

            Console.WriteLine("> " + line);
            Session.Run(line);
            Console.WriteLine(Session.Describe());
        }
    }
}
