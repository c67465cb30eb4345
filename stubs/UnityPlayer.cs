// Stand-in for the Unity player: starts the scene and runs the console (commands on standard input).
using System;
using UnityEngine;

public static class UnityPlayer
{
    public static void Main()
    {
        Console.OutputEncoding = System.Text.Encoding.UTF8;
        new GameObject("GameMain").AddComponent<GameMain>();
        EngineLoop.Frame();
        string line;
        while (!EngineLoop.QuitRequested && (line = Console.ReadLine()) != null)
        {
            string output = EngineLoop.Command(line);
            if (output.Length > 0) Console.WriteLine(output);
        }
        if (!EngineLoop.QuitRequested) Application.Quit();
    }
}
