/// <summary>
/// The steering mode. The values follow the order of the garage's selection buttons; 0 is the
/// saved default.
/// </summary>
public enum CarControlType
{
    WHEEL,
    BUTTONS,
    ACCELERATION
}
