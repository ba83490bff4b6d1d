using System;
using UnityEngine;

/// <summary>
/// The start: registers the scenes, loads the first and turns each line read on standard input into
/// the player's input (see Driver).
/// </summary>
public static class Program
{
    public static void Main()
    {
        Scenes.Register();
        Host.LoadNow(Scenes.First);
        var driver = new Driver(Console.WriteLine);
        string line;
        while (!Host.QuitRequested && (line = Console.ReadLine()) != null && driver.Execute(line))
        {
        }
    }
}
