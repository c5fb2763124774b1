/*
 * Flat records mirror the diagnostics result, holding statuses and the mode as plain strings
 * instead of enums.
 */
using System;
using System.Collections.Generic;

namespace FortuneKit.Diagnostics;

public sealed record DiagnosticLineDto(string Name, string Status, string Detail);

public sealed record DiagnosticsSummaryDto(
    string OperatingSystem,
    bool CanStart,
    string RecommendedAiMode,
    string RecommendationReason,
    IReadOnlyList<DiagnosticLineDto> Lines);
