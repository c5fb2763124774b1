/*
 * One test per job (measure, judge, summarise), then the line thresholds, the mode tiers with their
 * reasons, and the probe's search rules.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace FortuneKit.Diagnostics.Tests;

/// <summary>
/// Tests drive DiagnosticsService and RunFirstDiagnosticsUseCase through a fixed probe, so each
/// case controls the whole reading. Only the Capture test touches the real file system.
/// </summary>
public sealed class DiagnosticsTests
{
    /// <summary>
    /// This is the expected reason whenever the runtime or the model is missing. It is shared so
    /// that the summary test and the tier theory check the same text.
    /// </summary>
    private const string MissingAiReason = "ローカルAIが未検出のため、テンプレート鑑定文と直接PDF出力を推奨します。";

    /// <summary>
    /// FixedProbe returns the same snapshot on every call and counts the calls, so a test can
    /// assert that Run measures exactly once.
    /// </summary>
    private sealed class FixedProbe(EnvironmentSnapshot snapshot) : IEnvironmentProbe
    {
        public int Calls { get; private set; }

        public EnvironmentSnapshot Capture()
        {
            Calls++;
            return snapshot;
        }
    }

    /// <summary>
    /// The defaults form a reading where every line is Ok and the mode is StandardAi. Each test
    /// overrides only the fields it is probing.
    /// </summary>
    private static EnvironmentSnapshot Reading(bool is64Bit = true, int cpus = 8, long memoryMb = 16384, long freeMb = 2048,
        bool runtime = true, bool model = true) => new("Test OS", is64Bit, cpus, memoryMb, freeMb, runtime, model);

    [Fact]
    public void Capture_FindsModelAndRuntimeInAppDataFolder()
    {
        // A fresh GUID-based name keeps runs from seeing each other's files. The probe receives
        // only the name and resolves it under LocalApplicationData itself.
        string name = "FortuneKitTest-" + Guid.NewGuid().ToString("N");
        string root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), name);
        try
        {
            Directory.CreateDirectory(Path.Combine(root, "models", "sub"));
            Directory.CreateDirectory(Path.Combine(root, "llama-bin"));
            // The runtime file name follows the current OS, so the same test works on Windows and
            // elsewhere.
            File.WriteAllText(Path.Combine(root, "llama-bin", OperatingSystem.IsWindows() ? "llama-server.exe" : "llama-server"), "");
            var probe = new SystemEnvironmentProbe(name);

            File.WriteAllText(Path.Combine(root, "models", "sub", "m.gguf"), "");
            // The runtime is already present here, so a false result can only come from the
            // model's location.
            Assert.False(probe.Capture().LocalModelAvailable); // a model only in a subfolder is not found

            File.WriteAllText(Path.Combine(root, "models", "m.gguf"), "");
            EnvironmentSnapshot found = probe.Capture();
            Assert.True(found.AiRuntimeAvailable && found.LocalModelAvailable);

            Directory.Delete(Path.Combine(root, "llama-bin"), true);
            EnvironmentSnapshot modelOnly = probe.Capture();
            // Deleting the runtime folder also clears the model flag while the model file still
            // exists. A model is only reported when a runtime is found too.
            Assert.False(modelOnly.AiRuntimeAvailable || modelOnly.LocalModelAvailable);
        }
        finally
        {
            // This runs even when an assertion fails, so no test folder is left behind.
            Directory.Delete(root, true);
        }
    }

    [Fact]
    public void Run_JudgesOneReadingIntoLinesModeAndReason()
    {
        var probe = new FixedProbe(Reading());

        DiagnosticsResult result = new DiagnosticsService(probe).Run();

        Assert.Equal(1, probe.Calls);
        Assert.Equal(new[] { "OS", "CPU", "メモリ", "ストレージ", "ローカルAI" }, result.Lines.Select(x => x.Name));
        Assert.All(result.Lines, x => Assert.Equal(DiagnosticStatus.Ok, x.Status));
        Assert.True(result.CanStart);
        Assert.Equal(AiMode.StandardAi, result.RecommendedAiMode);
        Assert.Equal("標準AIによる納品文の整形まで利用できます。", result.RecommendationReason);
    }

    [Fact]
    public void Execute_GivesDisplaySummaryWithJapaneseLabels()
    {
        var service = new DiagnosticsService(new FixedProbe(Reading(is64Bit: false, cpus: 1, model: false)));

        DiagnosticsSummaryDto summary = new RunFirstDiagnosticsUseCase(service).Execute();

        Assert.Equal("Test OS", summary.OperatingSystem);
        Assert.False(summary.CanStart);
        // Each label maps to a status: Blocked gives 不可, Warning gives 注意 and Ok gives OK. The
        // 32-bit OS blocks start, while one CPU and the missing model only warn.
        Assert.Equal(new[] { "不可", "注意", "OK", "OK", "注意" }, summary.Lines.Select(x => x.Status));
        Assert.Equal("AIなし高速モード", summary.RecommendedAiMode);
        Assert.Equal(MissingAiReason, summary.RecommendationReason);
    }

    /// <summary>
    /// The first row sits exactly on each threshold, and the second row sits one below it. Lines[0]
    /// stays Ok because the OS is 64-bit in both rows.
    /// </summary>
    [Theory]
    [InlineData(2, 4096, 1024, true, DiagnosticStatus.Ok)]
    [InlineData(1, 4095, 1023, false, DiagnosticStatus.Warning)]
    public void Run_LinesPassAtThresholdsAndWarningsAloneStillStart(int cpus, long memoryMb, long freeMb, bool runtime, DiagnosticStatus expected)
    {
        DiagnosticsResult result = new DiagnosticsService(new FixedProbe(Reading(cpus: cpus, memoryMb: memoryMb, freeMb: freeMb, runtime: runtime))).Run();

        Assert.Equal(DiagnosticStatus.Ok, result.Lines[0].Status);
        Assert.All(result.Lines.Skip(1), x => Assert.Equal(expected, x.Status));
        Assert.True(result.CanStart);
    }

    /// <summary>
    /// A missing runtime or model forces the fast mode even with 32768 MB. With AI present, 8191 MB
    /// still gives fast mode, and 8192 MB is the first value giving LightweightAi.
    /// </summary>
    [Theory]
    [InlineData(false, true, 32768, AiMode.AiDisabledFast, MissingAiReason)]
    [InlineData(true, false, 32768, AiMode.AiDisabledFast, MissingAiReason)]
    [InlineData(true, true, 8191, AiMode.AiDisabledFast, "メモリ4GB相当でも安定しやすいAIなし高速モードを推奨します。")]
    [InlineData(true, true, 8192, AiMode.LightweightAi, "軽量AIによる文章の自然化まで利用できます。")]
    [InlineData(true, true, 16384, AiMode.StandardAi, "標準AIによる納品文の整形まで利用できます。")]
    public void Run_RecommendsModeByAiAndMemoryTier(bool runtime, bool model, long memoryMb, AiMode expectedMode, string expectedReason)
    {
        DiagnosticsResult result = new DiagnosticsService(new FixedProbe(Reading(memoryMb: memoryMb, runtime: runtime, model: model))).Run();

        Assert.Equal(expectedMode, result.RecommendedAiMode);
        Assert.Equal(expectedReason, result.RecommendationReason);
    }
}
