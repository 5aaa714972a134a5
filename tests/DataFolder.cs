// One data folder for the whole test process, as a phone has one: some app classes fix their file
// paths once per process. Each test starts on a fresh device: the folder emptied and no store
// account yet. The folder goes when the process ends.
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using UnityEngine.Purchasing;

static class DataFolder
{
    static readonly string Dir = Directory.CreateTempSubdirectory("guitar-tests").FullName;

    static DataFolder() => AppDomain.CurrentDomain.ProcessExit += (_, _) => Directory.Delete(Dir, true);

    public static string Fresh()
    {
        foreach (var entry in new DirectoryInfo(Dir).GetFileSystemInfos())
            if (entry is DirectoryInfo folder) folder.Delete(true); else entry.Delete();
        ((IDictionary)typeof(StandInStore).GetField("accounts", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
        return Dir;
    }
}
