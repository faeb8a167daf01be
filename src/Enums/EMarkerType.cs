namespace San_Andreas_TrashMaster.Enums
{
    /// <summary>
    /// The game's marker type numbers, as DRAW_MARKER takes them.
    /// </summary>
    public enum EMarkerType
    {
        UpsideDownCone = 0,
        VerticalCylinder = 1,
        ChevronUpx3 = 22
    }
}
