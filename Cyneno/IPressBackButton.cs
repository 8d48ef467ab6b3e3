namespace Cyneno
{
    /// <summary>
    /// Receives the device back press. Returns true when the press was handled.
    /// </summary>
    public interface IPressBackButton
    {
        bool PressBackButton();
    }
}
