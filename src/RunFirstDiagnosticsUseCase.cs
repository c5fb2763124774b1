/*
 * Calls the injected diagnostics service once and maps its result to a display summary, giving the
 * AI mode's display name and a text label per line status.
 */
using System.Linq;

namespace FortuneKit.Diagnostics;

public sealed class RunFirstDiagnosticsUseCase(IDiagnosticsService diagnosticsService)
{
    public DiagnosticsSummaryDto Execute()
    {
        DiagnosticsResult result = diagnosticsService.Run();

        return new DiagnosticsSummaryDto(
            result.Environment.OperatingSystem,
            result.CanStart,
            result.RecommendedAiMode.ToDisplayName(),
            result.RecommendationReason,
            result.Lines.Select(x => new DiagnosticLineDto(x.Name, ToLabel(x.Status), x.Detail)).ToArray());
    }

    private static string ToLabel(DiagnosticStatus status)
    {
        // Any status outside the three defined values falls back to the caution label.
        return status switch
        {
            DiagnosticStatus.Ok => "OK",
            DiagnosticStatus.Warning => "注意",
            DiagnosticStatus.Blocked => "不可",
            _ => "注意"
        };
    }
}
