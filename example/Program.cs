using System;
using Registry;
using RegistryExplorer.Classes;

// Lists the hives of a project file with their MSIX labels and key-path hive types, and saves the
// project in the current format when a second path is given.
if (args.Length < 1)
{
    Console.WriteLine("usage: dotnet run --project example -- PROJECT.json [SAVED.json]");
    return 1;
}

var hives = ProjectFile.Read(args[0]);
foreach (var entry in hives)
{
    Console.WriteLine($"{entry.HivePath} (nickname: {entry.Nickname}, ignore dirty: {entry.IgnoreDirty})");
    var hive = new RegistryHive(entry.HivePath);
    Console.WriteLine($"  {MsixHives.Describe(hive)?.Label ?? "no MSIX app hive"}; hive type: {MsixHives.EffectiveHiveType(hive)}");
}

if (args.Length > 1)
{
    ProjectFile.Write(args[1], hives);
    Console.WriteLine($"Saved {hives.Count} hives to {args[1]}");
}

return 0;
