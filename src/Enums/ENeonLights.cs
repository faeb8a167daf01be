/*
 * Maps the four neon light sides to the fixed indices 0 through 3.
 */
namespace San_Andreas_TrashMaster.Enums
{
    public enum ENeonLights
    {
        Left = 0,
        Right = 1,
        Front = 2,
        Back = 3
    }
}
