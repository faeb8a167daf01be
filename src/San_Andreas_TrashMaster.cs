/*
 * Registers the assembly as a RAGE Plugin Hook plugin and declares EmptyArgs, a delegate for
 * handlers with no arguments or result.
 */
using Rage;
using Rage.Native;

using RAGENativeUI;
using RAGENativeUI.Elements;

using San_Andreas_TrashMaster.Bases;
using San_Andreas_TrashMaster.Entities.Vehicles;
using San_Andreas_TrashMaster.Enums;

[assembly: Rage.Attributes.Plugin("San Andreas TrashMaster", Description = "A Trash Man Simulator", Author = "Jordan Vale")]

namespace San_Andreas_TrashMaster
{
    public delegate void EmptyArgs();
}
