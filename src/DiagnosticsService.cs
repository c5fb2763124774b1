/*
 * Turns one probe snapshot into five status lines and a recommended AI mode with a reason. Run
 * calls the probe exactly once, so every line and the recommendation judge the same readings. Only
 * the OS check can be Blocked and the others fall back to Warning, so a 32-bit system is the only
 * case in which the result cannot start.
 */
using System.Collections.Generic;

namespace FortuneKit.Diagnostics;

public sealed class DiagnosticsService : IDiagnosticsService
{
    private IEnvironmentProbe _probe;

    public DiagnosticsService(IEnvironmentProbe probe)
    {
        _probe = probe;
    }

    public DiagnosticsResult Run()
    {
        var snapshot = _probe.Capture();
        // For Ready, a check needs at least 2 logical processors, 4096 MB of memory or 1024 MB of
        // free disk; the AI line is Ready only when the runtime and the model are both present.
        var lines = new List<DiagnosticLine>
        {
            new("OS", snapshot.Is64BitOperatingSystem ? DiagnosticStatus.Ready : DiagnosticStatus.Blocked,
                snapshot.Is64BitOperatingSystem ? "64bit環境を確認しました。" : "64bit環境が必要です。"),
            new("CPU", snapshot.ProcessorCount >= 2 ? DiagnosticStatus.Ready : DiagnosticStatus.Warning,
                $"論理プロセッサ {snapshot.ProcessorCount} 基を検出しました。"),
            new("メモリ", snapshot.TotalAvailableMemoryMb >= 4096 ? DiagnosticStatus.Ready : DiagnosticStatus.Warning,
                $"{snapshot.TotalAvailableMemoryMb:N0} MB を利用できます。"),
            new("ストレージ", snapshot.DataDriveFreeMb >= 1024 ? DiagnosticStatus.Ready : DiagnosticStatus.Warning,
                $"データ保存先に {snapshot.DataDriveFreeMb:N0} MB の空きがあります。"),
            new("ローカルAI", snapshot.AiRuntimeAvailable && snapshot.LocalModelAvailable ? DiagnosticStatus.Ready : DiagnosticStatus.Warning,
                snapshot.AiRuntimeAvailable && snapshot.LocalModelAvailable
                    ? "ローカルAIモデルを文章仕上げに利用できます。"
                    : "ローカルAIが無くても、テンプレート鑑定文とPDF出力は利用できます。")
        };

        AiMode mode = Recommend(snapshot);
        return new DiagnosticsResult(snapshot, mode, BuildReason(snapshot, mode), lines);
    }

    private static AiMode Recommend(EnvironmentSnapshot snapshot)
    {
        // Missing AI pieces or less than 8192 MB of memory select the fast no-AI mode; this check
        // runs first, so the later memory tiers can assume AI is installed.
        if (!snapshot.AiRuntimeAvailable || !snapshot.LocalModelAvailable || snapshot.TotalAvailableMemoryMb < 8 * 1024)
        {
            return AiMode.AiDisabledFast;
        }

        // Memory of 16384 MB or more selects standard AI; for example, 12000 MB with AI installed
        // falls through to lightweight.
        if (snapshot.TotalAvailableMemoryMb >= 16 * 1024)
        {
            return AiMode.StandardAi;
        }

        return AiMode.LightweightAi;
    }

    private static string BuildReason(EnvironmentSnapshot snapshot, AiMode mode)
    {
        // The missing-AI case is tested before the general fast case, so the low-memory reason
        // appears only when AI is installed but memory is below 8192 MB.
        return mode switch
        {
            AiMode.LightweightAi => "軽量AIによる文章の自然化まで利用できます。",
            AiMode.AiDisabledFast when !snapshot.AiRuntimeAvailable || !snapshot.LocalModelAvailable
                => "ローカルAIが未検出のため、テンプレート鑑定文と直接PDF出力を推奨します。",
            AiMode.AiDisabledFast => "メモリ4GB相当でも安定しやすいAIなし高速モードを推奨します。",
            _ => "標準AIによる納品文の整形まで利用できます。"
        };
    }
}
