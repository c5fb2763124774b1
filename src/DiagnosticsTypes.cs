/*
 * Declares check statuses, AI modes and the service contract that runs the checks.
 */
namespace FortuneKit.Diagnostics;

public enum DiagnosticStatus
{
    Ok,
    Ready = Ok,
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
