namespace MechEngLib
{
    /// <summary>
    /// NoGroup is 0 and is the default for an unset value.
    /// </summary>
    public enum ImportGroupBy
    {
        NoGroup = 0,
        PlaneColor = 1,
        LayerName = 2
    }
}
