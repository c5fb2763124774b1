/*
 * Does the desktop host's part: measures this machine under the app data folder named by the first
 * argument (else a default name), runs the first-run diagnostics once and prints the summary.
 */
using System;
using FortuneKit.Diagnostics;

string appDataFolderName = args.Length > 0 ? args[0] : "FortuneKit";
var useCase = new RunFirstDiagnosticsUseCase(new DiagnosticsService(new SystemEnvironmentProbe(appDataFolderName)));
DiagnosticsSummaryDto summary = useCase.Execute();

Console.WriteLine($"OS: {summary.OperatingSystem}");
Console.WriteLine($"Can start: {summary.CanStart}");
Console.WriteLine($"Recommended AI mode: {summary.RecommendedAiMode}");
Console.WriteLine($"Reason: {summary.RecommendationReason}");
foreach (DiagnosticLineDto line in summary.Lines)
{
    Console.WriteLine($"[{line.Status}] {line.Name}: {line.Detail}");
}
