using System;
using UnityEngine;

/// <summary>
/// Starts the game at its title scene and reads the player's commands from standard input until
/// the input ends or the game quits.
/// </summary>
public static class Program
{
    public static void Main()
    {
        Host.Start();
        EngineHost.RealTime = true;
        string line;
        while (!EngineHost.QuitRequested && (line = Console.ReadLine()) != null)
        {
            string output = Host.Execute(line);
            if (output.Length > 0)
            {
                Console.Write(output.EndsWith("\n") ? output : output + "\n");
            }
        }
    }
}
