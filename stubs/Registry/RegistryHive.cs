// Stand-in for the Registry hive parser, which no package registry here serves: it holds only the
// members that src/ calls and parses nothing.
namespace Registry;

public enum HiveTypeEnum
{
    /// <summary>The hive's type was not recognised.</summary>
    Other,
    NtUser,
    UsrClass,
    Software,
    PackageState,
    PackageStateClasses,
    PackageDisk
}

public class RegistryHive
{
    public RegistryHive(string hivePath)
    {
        HivePath = hivePath;
    }

    public string HivePath { get; }
    public HiveTypeEnum HiveType { get; set; }
}
