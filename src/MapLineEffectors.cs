/// <summary>
/// Level files keep each line slot as this number, in the order of GridEventFactory's prefabs.
/// </summary>
public enum MapLineEffectors
{
    None,
    FrozenRoad,
    Volcano,
    Meteorite,
    Spider
}
