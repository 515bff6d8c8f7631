/// <summary>
/// Lets an object's interaction be switched on and off and asked about.
/// </summary>
public interface IInteractive
{
    bool IsInteractive { get; }

    void EnableInteraction();

    void DisableInteraction();
}
