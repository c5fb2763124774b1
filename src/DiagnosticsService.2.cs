/*
 * Declares check statuses, AI modes and the service contract that runs the checks.
 */
namespace FortuneKit.Diagnostics;

public enum DiagnosticStatus
{
    Ok,
    Warning,
    Blocked
}

public enum AiMode
{
    StandardAi,
    LightweightAi,
    AiDisabledFast
}

public interface IDiagnosticsService
{
    DiagnosticsResult Run();
}
