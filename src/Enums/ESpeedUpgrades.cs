/*
 * Speed tiers numbered from 1, so Stock is 1 and EMS_Upgrade_Level_4 is 5.
 */
namespace San_Andreas_TrashMaster.Enums
{
    public enum ESpeedUpgrades
    {
        Stock = 1,
        EMS_Upgrade_Level_1,
        EMS_Upgrade_Level_2,
        EMS_Upgrade_Level_3,
        EMS_Upgrade_Level_4
    }
}
