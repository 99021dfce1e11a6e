/// <summary>
/// Top is 0, the default for an unset alignment.
/// </summary>
public enum BarAlignment
{
    Top,
    Bottom
}
