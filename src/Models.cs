/*
 * Immutable records carry one environment snapshot, the status lines built from it, and the
 * combined result that holds the recommended AI mode and its reason.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace FortuneKit.Diagnostics;

public sealed record EnvironmentSnapshot(
    string OperatingSystem,
    bool Is64BitOperatingSystem,
    int ProcessorCount,
    long TotalAvailableMemoryMb,
    long DataDriveFreeMb,
    bool AiRuntimeAvailable,
    bool LocalModelAvailable);

public sealed record DiagnosticLine(
    string Name,
    DiagnosticStatus Status,
    string Detail);

public sealed record DiagnosticsResult(
    EnvironmentSnapshot Environment,
    AiMode RecommendedAiMode,
    string RecommendationReason,
    IReadOnlyList<DiagnosticLine> Lines)
{
    /// <summary>
    /// Startup is allowed unless some line is Blocked; warnings alone never stop it, and an empty
    /// list yields true.
    /// </summary>
    public bool CanStart => Lines.All(x => x.Status != DiagnosticStatus.Blocked);
}
