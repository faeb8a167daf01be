/*
 * Supplies the prop models used for trash bags, spawns a bag object at a point, and gives the hand
 * offset and rotation used when a helper carries one. Only TrashBag1 is returned for spawning,
 * recognized by IsTrashBag and given a nonzero attach offset and rotation; any other model gets
 * zero for both.
 */
using Rage;
using System;

namespace San_Andreas_TrashMaster.Entities.Objects
{
    public class TrashBag
    {
        public static Model TrashBag1 => new Model("prop_cs_rub_binbag_01");
        public static Model TrashBag2 => new Model("prop_rub_binbag_sd_01");
        public static Model TrashBag3 => new Model("prop_rub_binbag_sd_02");
        public static Model TrashBag4 => new Model("prop_cs_street_binbag_01");
        public static Model TrashBag5 => new Model("hei_prop_heist_binbag");
        public static Model TrashBag6 => new Model(1388308576u);

        /// <summary>
        /// Spawns at spawnPos with the model GetRandomTrashBagModel returns; the caller owns the
        /// object and must delete or dismiss it.
        /// </summary>
        public static Rage.Object Create(Vector3 spawnPos)
        {
            return new Rage.Object(GetRandomTrashBagModel(), spawnPos);
        }

        public static Model GetRandomTrashBagModel()
        {
            int randNum = Globals.Random.Next(0, 7);

            return TrashBag1;
        }

        public static bool IsTrashBag(Model model)
        {
            return (model == TrashBag1);
        }
        public static Vector3 BagAttachOffset(Model model)
        {
            if (model == TrashBag1)
                return new Vector3(0.02700003f, 0.06399997f, 0.3449997f);
            else
                return Vector3.Zero;
        }
        public static Rotator BagAttachRotation(Model model)
        {
            if (model == TrashBag1)
                return new Rotator(0.2150002f, 2.226021f, 0.8569925f);
            else
                return Rotator.Zero;
        }
    }
}
