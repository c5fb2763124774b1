/*
 * Measures the running machine on each Capture call: free space on the drive that holds local
 * application data, the memory the GC reports as available, and whether a local model file and its
 * server executable both exist in known folders. Failures while reading the drive or searching the
 * folders are swallowed and reported as zero or absent rather than thrown.
 */
using System;
using System.IO;
using System.Linq;

namespace FortuneKit.Diagnostics;

/// <summary>Windows実機環境を観測する既定プローブ。</summary>
public sealed class SystemEnvironmentProbe : IEnvironmentProbe
{
    private string _appDataFolderName;

    public SystemEnvironmentProbe(string appDataFolderName)
    {
        _appDataFolderName = appDataFolderName;
    }

    public EnvironmentSnapshot Capture()
    {
        long freeMb = 0;
        try
        {
            // The drive is taken from the local application data path, with a fixed root used when
            // no root can be derived from it.
            var root = Path.GetPathRoot(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData)) ?? "C:\\";
            var drive = new DriveInfo(root);
            // Integer division gives whole megabytes; for example, 1,610,612,736 bytes gives 1536.
            freeMb = drive.AvailableFreeSpace / (1024 * 1024);
        }
        catch
        {
            // 取得不能時は0として扱う
        }

        var memory = GC.GetGCMemoryInfo();
        // This is the memory the GC considers available to this process, not a separate reading of
        // installed RAM.
        long availableMb = memory.TotalAvailableMemoryBytes / (1024 * 1024);

        bool modelPresent = LocalModelPresent();

        // Both AI flags receive the same combined result, so each is true only when a model and
        // the runtime were both found.
        return new EnvironmentSnapshot(
            OperatingSystem: Environment.OSVersion.VersionString,
            Is64BitOperatingSystem: Environment.Is64BitOperatingSystem,
            ProcessorCount: Environment.ProcessorCount,
            TotalAvailableMemoryMb: availableMb,
            DataDriveFreeMb: freeMb,
            AiRuntimeAvailable: modelPresent,
            LocalModelAvailable: modelPresent);
    }

    private bool LocalModelPresent()
    {
        try
        {
            var searchPaths = new[]
            {
                Path.Combine(AppContext.BaseDirectory, "resources", "models"),
                Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), _appDataFolderName, "models"),
                Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "HoshiyomiFortuneKit", "models")
            };

            // A folder counts only if it exists and directly holds at least one .gguf file;
            // subfolders are not searched.
            bool modelFound = searchPaths.Any(d => Directory.Exists(d) && Directory.EnumerateFiles(d, "*.gguf").Any());
            // ランタイム本体も同梱済みでなければAI無効に倒す(テンプレート出力は常に使える)
            string executable = OperatingSystem.IsWindows() ? "llama-server.exe" : "llama-server";
            // The runtime is looked for beside the application and under the per-user folder named
            // in the constructor, with the executable name chosen per platform.
            bool runtimeFound = new[]
                {
                    Path.Combine(AppContext.BaseDirectory, "resources", "llama-bin", executable),
                    Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), _appDataFolderName, "llama-bin", executable)
                }
                .Any(File.Exists);
            return modelFound && runtimeFound;
        }
        catch
        {
            // Any IO or access error ends the search as not found, which steers the recommendation
            // to the no-AI mode.
            return false;
        }
    }
}
