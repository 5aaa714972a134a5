// The host: plays the Unity engine's part for the guitar app (see README.md).
using System;
using System.IO;
using GuitarHost;
using UnityEngine;

public static class Program
{
    /// <summary>
    /// Flags can come in any order, and unknown arguments are ignored. Each flag that takes a value
    /// reads the argument after it.
    /// </summary>
    public static int Main(string[] args)
    {
        string data = null, script = null, status = "deployed", scene = null;
        var language = SystemLanguage.English;
        bool online = true;
        for (int i = 0; i < args.Length; i++)
        {
            switch (args[i])
            {
                case "--data": data = args[++i]; break;
                case "--script": script = args[++i]; break;
                case "--status": status = args[++i]; break;
                case "--offline": online = false; break;
                // The language must be spelled exactly as a SystemLanguage member, such as
                // "French". Enum.Parse throws on any other name.
                case "--language": language = Enum.Parse<SystemLanguage>(args[++i]); break;
                case "--scene": scene = args[++i]; break;
            }
        }
        // With no --data, the data folder is guitar-host-data under the system's temp path, and it
        // is created if it is missing.
        data ??= Path.Combine(Path.GetTempPath(), "guitar-host-data");
        scene ??= GuitarApplication.ApplicationConstant.ApplicationLoadingSceneName;
        Directory.CreateDirectory(data);

        // The app's launch runs its first 15 seconds before the commands; another scene is left to them.
        float seconds = scene == GuitarApplication.ApplicationConstant.ApplicationLoadingSceneName ? 15f : 0f;
        // The launch runs 15 seconds only for ApplicationLoadingScene; --scene with any other name
        // starts with 0 seconds. The using disposes the app, and so its web services, when Main
        // ends.
        using var app = HostApp.Start(data, online, status, Console.WriteLine, seconds, language, scene);
        // A script file is read whole up front; without one, commands come from the console until
        // end of input.
        TextReader input = script != null ? new StringReader(File.ReadAllText(script)) : Console.In;
        string line;
        while ((line = input.ReadLine()) != null)
        {
            line = line.Trim();
            // Blank lines and lines starting with # are skipped without being echoed.
            if (line.Length == 0 || line.StartsWith("#")) continue;
            Console.WriteLine("> " + line);
            if (line == "quit") break;
            // A failing command prints its message with [host] and the loop goes on to the next
            // line.
            try { app.Execute(line); }
            catch (Exception e) { Console.WriteLine("[host] " + e.Message); }
        }
        // Main's only return value is 0, whatever the commands did.
        return 0;
    }
}
