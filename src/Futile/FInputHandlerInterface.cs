/// <summary>
/// Marks a node that handles input; FHUD lists them in priority order, like the touchables.
/// </summary>
public interface FInputHandlerInterface
{
}
