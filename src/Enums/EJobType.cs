/*
 * Names the two job roles, Driver and Picker, plus None when neither applies.
 */
namespace San_Andreas_TrashMaster.Enums
{
    public enum EJobType
    {
        Driver,
        Picker,
        None
    }
}
