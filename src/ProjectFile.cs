using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ServiceStack;

namespace RegistryExplorer.Classes;

/// <summary>
/// Project files are JSON documents listing the hives that should be opened together. Older builds wrote/read
/// them as a flat array of path strings, while the current format is an array of objects (HivePath, IgnoreDirty,
/// Nickname) - so reading accepts either shape.
/// </summary>
public class ProjectHive
{
    public string HivePath { get; set; }
    public bool IgnoreDirty { get; set; }
    public string Nickname { get; set; }
}

public static class ProjectFile
{
    public static List<ProjectHive> Read(string path)
    {
        var json = File.ReadAllText(path);
        // Only the first token after an optional opening bracket is inspected, e.g. ["C:\a"] and
        // [] both read as the old string-array shape.
        var afterBracket = json.TrimStart().TrimStart('[').TrimStart();

        if (afterBracket.StartsWith("\"", StringComparison.Ordinal) || afterBracket.StartsWith("]", StringComparison.Ordinal))
        {
            // A null result is treated as an empty project, and empty paths are dropped in both
            // formats.
            var paths = json.FromJson<List<string>>() ?? new List<string>();
            return paths.Where(p => !string.IsNullOrEmpty(p)).Select(p => new ProjectHive { HivePath = p }).ToList();
        }

        var hives = json.FromJson<List<ProjectHive>>() ?? new List<ProjectHive>();
        // Null entries and entries without a path are skipped rather than failing the whole read.
        return hives.Where(h => !string.IsNullOrEmpty(h?.HivePath)).ToList();
    }

    public static void Write(string path, IEnumerable<ProjectHive> hives)
    {
        // Always writes the object format, so an old file is upgraded on the next save.
        File.WriteAllText(path, hives.ToList().ToJson());
    }
}
