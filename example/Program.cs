// The host: plays the Unity engine's part for the guitar app (see README.md).
using System;
using System.IO;
using GuitarHost;

public static class Program
{
    public static int Main(string[] args)
    {
        string data = null, script = null, status = "deployed";
        bool online = true;
        for (int i = 0; i < args.Length; i++)
        {
            switch (args[i])
            {
                case "--data": data = args[++i]; break;
                case "--script": script = args[++i]; break;
                case "--status": status = args[++i]; break;
                case "--offline": online = false; break;
            }
        }
        data ??= Path.Combine(Path.GetTempPath(), "guitar-host-data");
        Directory.CreateDirectory(data);

        using var app = HostApp.Start(data, online, status, Console.WriteLine);
        TextReader input = script != null ? new StringReader(File.ReadAllText(script)) : Console.In;
        string line;
        while ((line = input.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) continue;
            Console.WriteLine("> " + line);
            if (line == "quit") break;
            try { app.Execute(line); }
            catch (Exception e) { Console.WriteLine("[host] " + e.Message); }
        }
        return 0;
    }
}
