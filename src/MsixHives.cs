using System;
using System.IO;
using Registry;

namespace RegistryExplorer.Classes;

/// <summary>
/// MSIX app hives appear on disk as plain files named like registry hives (User.dat, Registry.dat,
/// UserClasses.dat) under package VFS paths. This maps each of them to the real hive it virtualizes.
/// </summary>
public static class MsixHives
{
    public sealed class MsixHiveInfo
    {
        /// <summary>Package name (e.g. MicrosoftWindows.Client.Core), or null when unknown.</summary>
        public string App { get; init; }
        /// <summary>What virtualized path it actually maps to in real HKCU/HKLM.</summary>
        public string MapsTo { get; init; }
        /// <summary>HiveType to use for key-path labeling and search-key anchoring.</summary>
        public HiveTypeEnum EffectiveHiveType { get; init; }

        public string Label => App != null ? $"MSIX app hive of {App}: {MapsTo}" : $"MSIX app hive: {MapsTo}";
    }

    public static MsixHiveInfo Describe(RegistryHive hive)
    {
        var name = Path.GetFileName(hive.HivePath.Replace('\\', '/')) ?? string.Empty;
        // Matching is case-insensitive and needs the backslash on both sides, so a folder merely
        // named Helium elsewhere or a forward-slash path does not count.
        var inHelium = hive.HivePath.IndexOf("\\SystemAppData\\Helium\\", StringComparison.OrdinalIgnoreCase) >= 0;
        var inWindowsApps = hive.HivePath.IndexOf("\\WindowsApps\\", StringComparison.OrdinalIgnoreCase) >= 0;

        // An explicit HiveType wins over the file name; the name check is only a fallback for
        // files whose type was not recognised.
        if (hive.HiveType == HiveTypeEnum.PackageState || (inHelium && name.Equals("User.dat", StringComparison.OrdinalIgnoreCase)))
        {
            return new MsixHiveInfo { App = AppName(hive.HivePath), MapsTo = "its HKCU (as NTUSER.DAT)", EffectiveHiveType = HiveTypeEnum.NtUser };
        }

        if (hive.HiveType == HiveTypeEnum.PackageStateClasses || (inHelium && name.Equals("UserClasses.dat", StringComparison.OrdinalIgnoreCase)))
        {
            return new MsixHiveInfo { App = AppName(hive.HivePath), MapsTo = "its HKCU\\Software\\Classes (as UsrClass.dat)",
                EffectiveHiveType = HiveTypeEnum.UsrClass };
        }

        // Registry.dat is the only name also accepted under WindowsApps; User.dat and
        // UserClasses.dat there return null.
        if (hive.HiveType == HiveTypeEnum.PackageDisk || ((inHelium || inWindowsApps) && name.Equals("Registry.dat", StringComparison.OrdinalIgnoreCase)))
        {
            return new MsixHiveInfo { App = AppName(hive.HivePath), MapsTo = "its HKLM\\SOFTWARE (as SOFTWARE)", EffectiveHiveType = HiveTypeEnum.Software };
        }

        // Null means the hive is not an MSIX app hive, and callers fall back to the hive's own
        // type.
        return null;
    }

    /// <summary>
    /// HiveType to use for key-path labeling - the underlying HKCU/HKLM hive for MSIX app hives (typed, or
    /// User.dat/UserClasses.dat under SystemAppData\Helium, Registry.dat under WindowsApps or SystemAppData\Helium),
    /// otherwise the hive's own type.
    /// </summary>
    public static HiveTypeEnum EffectiveHiveType(RegistryHive hive) => Describe(hive)?.EffectiveHiveType ?? hive.HiveType;

    /// <summary>
    /// Extracts the package name from the VFS portion of a hive path - e.g.
    /// SystemAppData\Helium\Packages\MicrosoftWindows.Client.CBS_cw5n1h2txyewy\User.dat.
    /// </summary>
    private static string AppName(string hivePath)
    {
        // \Packages\ is tried first, so a path containing both markers takes its name from the
        // Packages folder.
        foreach (var marker in new[] { "\\Packages\\", "\\WindowsApps\\" })
        {
            var idx = hivePath.IndexOf(marker, StringComparison.OrdinalIgnoreCase);
            if (idx < 0)
            {
                continue;
            }

            idx += marker.Length;
            var end = hivePath.IndexOf('\\', idx);
            // The marker must be followed by a whole folder, so a path ending right after the
            // marker, or a file directly under it, yields no name.
            if (end <= idx)
            {
                continue;
            }

            var package = hivePath.Substring(idx, end - idx);
            var underscore = package.IndexOf('_');

            //Keep only the part before the first underscore, e.g. Microsoft.AsyncTextService_11.2510.3.0_x64__8wekyb3d8bbwe
            //becomes Microsoft.AsyncTextService.
            return underscore <= 0 ? package : package.Substring(0, underscore);
        }

        // Null makes Label drop the "of {App}" part.
        return null;
    }
}
