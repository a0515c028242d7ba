using System;

/// <summary>
/// The start: loads MenuScene and plays the game from one command a line on standard input.
/// </summary>
public static class Program
{
    public static void Main()
    {
        Commands.Start();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            if (Console.IsInputRedirected)
            {
                Console.WriteLine("> " + line);
            }
            if (!Commands.Run(line))
            {
                break;
            }
        }
    }
}
