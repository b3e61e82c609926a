/*
 * Checks how MsixHives recognises hives of MSIX packages and which ordinary hive type each one
 * stands for. Each test builds a hive with Hive from a path and an optional preset type, then
 * passes it to Describe or EffectiveHiveType. A preset package type maps to its underlying type
 * whatever the file name. An untyped hive is recognised by its file name under a Helium or
 * WindowsApps folder. Any other hive gets null from Describe and keeps its own type.
 */
using Registry;
using RegistryExplorer.Classes;
using Xunit;

namespace Security.Tests;

public class MsixHivesTests
{
    private const string Helium = @"C:\Users\a\AppData\Local\Packages\MicrosoftWindows.Client.CBS_cw5n1h2txyewy\SystemAppData\Helium\";
    private const string WindowsApps = @"C:\Program Files\WindowsApps\Microsoft.AsyncTextService_11.2510.3.0_x64__8wekyb3d8bbwe\";

    /// <summary>
    /// The type defaults to Other, so only the file path can mark such a hive as an MSIX hive.
    /// </summary>
    private static RegistryHive Hive(string path, HiveTypeEnum type = HiveTypeEnum.Other) => new(path) { HiveType = type };

    [Fact]
    public void DescribeLabelsAppHive()
    {
        var info = MsixHives.Describe(Hive(Helium + "User.dat"));

        Assert.Equal("MSIX app hive of MicrosoftWindows.Client.CBS: its HKCU (as NTUSER.DAT)", info.Label);
    }

    [Fact]
    public void EffectiveHiveTypeIsUnderlyingHive()
    {
        Assert.Equal(HiveTypeEnum.Software, MsixHives.EffectiveHiveType(Hive(WindowsApps + "Registry.dat")));
    }

    [Theory]
    [InlineData(HiveTypeEnum.PackageState, HiveTypeEnum.NtUser)]
    [InlineData(HiveTypeEnum.PackageStateClasses, HiveTypeEnum.UsrClass)]
    [InlineData(HiveTypeEnum.PackageDisk, HiveTypeEnum.Software)]
    public void TypedHiveWinsOverFileName(HiveTypeEnum type, HiveTypeEnum expected)
    {
        // The path names no package folder, so the expected type can come only from the preset
        // type.
        Assert.Equal(expected, MsixHives.Describe(Hive(@"C:\hives\other.dat", type)).EffectiveHiveType);
    }

    [Theory]
    [InlineData(Helium + "User.dat", HiveTypeEnum.NtUser, "MicrosoftWindows.Client.CBS")]
    [InlineData(Helium + "userclasses.DAT", HiveTypeEnum.UsrClass, "MicrosoftWindows.Client.CBS")]
    [InlineData(Helium + "Registry.dat", HiveTypeEnum.Software, "MicrosoftWindows.Client.CBS")]
    [InlineData(WindowsApps + "Registry.dat", HiveTypeEnum.Software, "Microsoft.AsyncTextService")]
    public void UntypedHiveIsRecognisedByName(string path, HiveTypeEnum expected, string app)
    {
        var info = MsixHives.Describe(Hive(path));

        Assert.Equal(expected, info.EffectiveHiveType);
        Assert.Equal(app, info.App);
    }

    /// <summary>
    /// None of these paths is recognised: User.dat under WindowsApps, a Helium path written with
    /// forward slashes, and a plain NTUSER.DAT.
    /// </summary>
    [Theory]
    [InlineData(WindowsApps + "User.dat", HiveTypeEnum.Other)]
    [InlineData("C:/Users/a/AppData/Local/Packages/App_x/SystemAppData/Helium/User.dat", HiveTypeEnum.Other)]
    [InlineData(@"C:\Users\a\NTUSER.DAT", HiveTypeEnum.NtUser)]
    public void OtherHiveKeepsItsOwnType(string path, HiveTypeEnum type)
    {
        var hive = Hive(path, type);

        Assert.Null(MsixHives.Describe(hive));
        Assert.Equal(type, MsixHives.EffectiveHiveType(hive));
    }

    /// <summary>
    /// With nested folders, the name comes from the folder after Packages and is cut at its first
    /// underscore, so Inner_2_x gives Inner. With no folder after Packages, the label leaves the
    /// name out.
    /// </summary>
    [Theory]
    [InlineData(@"C:\Program Files\WindowsApps\Outer_1\Packages\Inner_2_x\Registry.dat", "MSIX app hive of Inner: its HKLM\\SOFTWARE (as SOFTWARE)")]
    [InlineData(@"C:\Packages\Registry.dat", "MSIX app hive: its HKLM\\SOFTWARE (as SOFTWARE)")]
    public void AppNameComesFromPackagesFolderFirstAndIsDroppedWithoutFolder(string path, string label)
    {
        Assert.Equal(label, MsixHives.Describe(Hive(path, HiveTypeEnum.PackageDisk)).Label);
    }
}
