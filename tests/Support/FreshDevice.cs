using System;
using System.IO;
using StubHost;

/// <summary>A test on a fresh device: its own folders behind the data path (no saved preferences) and the cache
/// (nothing downloaded), and a new engine. The folders go when the test ends.</summary>
public abstract class FreshDevice : IDisposable
{
    readonly string dataPath = Settings.DataPath, cachePath = Settings.CachePath;

    protected FreshDevice()
    {
        Settings.DataPath = Directory.CreateTempSubdirectory("data").FullName;
        Settings.CachePath = Directory.CreateTempSubdirectory("cache").FullName;
        TestHost.Start();
    }

    public virtual void Dispose()
    {
        Directory.Delete(Settings.DataPath, true);
        Directory.Delete(Settings.CachePath, true);
        Settings.DataPath = dataPath;
        Settings.CachePath = cachePath;
    }
}
