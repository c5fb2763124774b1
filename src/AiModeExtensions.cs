/*
 * Maps each AI mode to a Japanese display label; any other value gets the no-AI fast label.
 */
namespace FortuneKit.Diagnostics;

public static class AiModeExtensions
{
    public static string ToDisplayName(this AiMode mode) => mode switch
    {
        AiMode.StandardAi => "標準AIモード",
        AiMode.LightweightAi => "軽量AIモード",
        _ => "AIなし高速モード"
    };
}
