/*
 * Checks that ProjectFile reads both project forms, a JSON array of path strings and a JSON array
 * of objects with HivePath, IgnoreDirty and Nickname, and that it writes the object form. Each
 * test first writes its JSON to a fresh temp file.
 */
using System.IO;
using RegistryExplorer.Classes;
using Xunit;

namespace Security.Tests;

public class ProjectFileTests
{
    /// <summary>
    /// GetTempFileName creates an empty file, and its text is then replaced with the given JSON.
    /// </summary>
    private static string TempFile(string json)
    {
        var path = Path.GetTempFileName();
        File.WriteAllText(path, json);
        return path;
    }

    [Fact]
    public void ReadsObjectFormat()
    {
        var hives = ProjectFile.Read(TempFile("""[{"HivePath":"C:\\a\\User.dat","IgnoreDirty":true,"Nickname":"app"}]"""));

        var hive = Assert.Single(hives);
        Assert.Equal(@"C:\a\User.dat", hive.HivePath);
        Assert.True(hive.IgnoreDirty);
        Assert.Equal("app", hive.Nickname);
    }

    [Fact]
    public void SaveUpgradesOldFileToObjectFormat()
    {
        var path = TempFile("""["C:\\a\\NTUSER.DAT"]""");

        // Writing back an old string-array file must give the object form and keep the path.
        ProjectFile.Write(path, ProjectFile.Read(path));

        Assert.StartsWith("[{", File.ReadAllText(path));
        Assert.Equal(@"C:\a\NTUSER.DAT", Assert.Single(ProjectFile.Read(path)).HivePath);
    }

    /// <summary>
    /// Null entries, objects without HivePath and empty paths are dropped, and the order of the
    /// rest is kept.
    /// </summary>
    [Theory]
    [InlineData("""["C:\\a.dat", "", "C:\\b.dat"]""")]
    [InlineData("""[{"HivePath":"C:\\a.dat"}, null, {"Nickname":"none"}, {"HivePath":""}, {"HivePath":"C:\\b.dat"}]""")]
    public void DropsEntriesWithoutPath(string json)
    {
        var hives = ProjectFile.Read(TempFile(json));

        Assert.Equal(new[] { @"C:\a.dat", @"C:\b.dat" }, hives.ConvertAll(h => h.HivePath));
    }

    [Theory]
    [InlineData("[]")]
    [InlineData("null")]
    public void EmptyOrNullReadsAsEmptyProject(string json)
    {
        Assert.Empty(ProjectFile.Read(TempFile(json)));
    }
}
