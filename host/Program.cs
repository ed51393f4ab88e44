using System;

/// <summary>
/// The start: does Unity's part for the game (README).
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        Console.WriteLine("The game does not build yet.");
        return 0;
    }
}
