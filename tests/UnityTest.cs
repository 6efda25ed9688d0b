using UnityEngine;

// The scripts keep static state, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts with an empty scene in English and a home folder of its own, with a Documents
/// folder.
/// </summary>
public abstract class UnityTest : IDisposable
{
    protected readonly string home = Path.Combine(Path.GetTempPath(), "unity-test-" + Guid.NewGuid().ToString("N"));

    protected UnityTest()
    {
        Directory.CreateDirectory(Path.Combine(home, "Documents"));
        Environment.SetEnvironmentVariable("HOME", home);
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", null);
        Host.Reset();
        Host.language = SystemLanguage.English;
    }

    public virtual void Dispose()
    {
        Host.Reset();
        Directory.Delete(home, true);
    }
}
