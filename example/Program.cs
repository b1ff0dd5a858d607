// Starts the scene and reads typed commands, one a line, until quit, the end of input or Application.Quit
using System;
using UnityEngine;

public static class Program
{
    public static void Main()
    {
        Scene.Build();
        Console.WriteLine(Scene.Show());
        string line;
        while (!Application.hasQuit && (line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            Console.WriteLine("> " + line);
            var answer = Scene.Do(line);
            if (answer != null)
            {
                Console.WriteLine(answer);
            }
            Console.WriteLine(Scene.Show());
        }
    }
}
