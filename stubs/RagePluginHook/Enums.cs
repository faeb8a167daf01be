// Stand-in for RAGE Plugin Hook's enums (not the real SDK): the members the plugin names, with the
// game's numbers where a native or a saved file takes them.
using System;

namespace Rage
{
    public enum BlipSprite
    {
        Standard = 1,
        GarbageTruck = 318,
        Garage = 357
    }

    /// <summary>
    /// The game's control indices, as the control natives take them.
    /// </summary>
    public enum GameControl
    {
        Enter = 23,
        Attack = 24,
        Aim = 25,
        FrontendDown = 187,
        FrontendUp = 188,
        FrontendLeft = 189,
        FrontendRight = 190,
        FrontendAccept = 201,
        FrontendCancel = 202,
        Attack2 = 257
    }

    [Flags]
    public enum ControllerButtons
    {
        None = 0,
        DPadDown = 2,
        DPadRight = 8
    }

    public enum PedBoneId
    {
        RightPhHand = 6286
    }

    [Flags]
    public enum AnimationFlags
    {
        None = 0,
        Loop = 1,
        UpperBodyOnly = 16,
        SecondaryTask = 32
    }

    public enum VehicleSeat
    {
        Driver = -1,
        RightFront = 0,
        LeftRear = 1,
        RightRear = 2
    }

    public enum VehicleIndicatorLightsStatus
    {
        Off = 0,
        Both = 3
    }

    public enum Relationship
    {
        Companion = 0
    }
}
