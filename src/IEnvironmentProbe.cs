/*
 * Declares the contract for capturing a snapshot of the current environment.
 */
namespace FortuneKit.Diagnostics;

public interface IEnvironmentProbe
{
    EnvironmentSnapshot Capture();
}
