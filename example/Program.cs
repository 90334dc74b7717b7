// Starts the game under the example host: registers the scenes and prefabs, starts in LevelSelect as the
// game does, then reads commands from standard input (see README).
using System;
using UnityEngine;

public static class Program
{
    public static void Main(string[] args)
    {
        Host.Start();
        EngineHost.LoadSceneNow("LevelSelect");
        Host.Run(Console.In, Console.Out);
    }
}
