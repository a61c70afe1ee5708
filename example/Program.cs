// The host program: builds the scene, starts it, then plays it from commands typed one a line.
using System;
using UnityEngine;

public static class Program
{
    public static void Main()
    {
        SceneBuilder.Launch();
        Console.WriteLine("Scene started. Commands: show, click NAME [N], tap [Y], hit NAME [OTHER], wait SECONDS");
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            if (line.Trim().Length == 0) continue;
            Console.WriteLine("> " + line.Trim());
            Console.WriteLine(Commands.Run(line));
        }
    }
}
