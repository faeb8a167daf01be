/*
 * Models a collection point on a route. Create spawns a random number of bags around the spawn
 * positions, splits them at random between two lists, one per helper, and adds map blips; CleanUp
 * releases the bags and deletes the blips. Route.Start calls Create when the stop becomes current
 * and CleanUp once every bag is gone.
 */
using Rage;
using Rage.Native;
using San_Andreas_TrashMaster.Entities.Objects;
using San_Andreas_TrashMaster.Util;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace San_Andreas_TrashMaster.Routes
{
    public class Stop
    {
        public List<Vector3> TrashBagsSpawnPosition;
        public Vector3 BlipPosition;


        /// <summary>
        /// Each spawned bag goes into exactly one of these two lists; in the Driver job, Route
        /// gives each list to a different helper.
        /// </summary>
        public List<Rage.Object> TrashBags1;
        public List<Rage.Object> TrashBags2;
        /// <summary>
        /// One blip per spawned bag, in spawn order, deleted in CleanUp.
        /// </summary>
        public List<Blip> TrashBagsBlips;
        /// <summary>
        /// Null until Create runs.
        /// </summary>
        public Blip Blip;

        public Stop(StopBase stopBase)
        {
            TrashBagsSpawnPosition = stopBase.TrashBagsSpawnPosition;
            BlipPosition = stopBase.BlipPosition;
            TrashBags1 = new List<Rage.Object>();
            TrashBags2 = new List<Rage.Object>();
            TrashBagsBlips = new List<Blip>();
            Blip = null;
        }

        public void Create()
        {
            // Makes 1 to 3 passes, since the upper bound is exclusive. Each pass gives every spawn
            // position a 37 in 101 chance of a bag within 0.575 of it, so a spot can get up to
            // three bags and a stop can get none.
            int iterations = Globals.Random.Next(1, 4);
            for (int i = 0; i < iterations; i++)
            {
                foreach (Vector3 vec3 in TrashBagsSpawnPosition)
                {
                    if (Globals.Random.Next(0, 101) < 37)
                    {
                        var obj = TrashBag.Create(vec3.AroundPosition(0.575f));
                        obj.Heading = MathHelper.GetRandomSingle(0.01f, 359.99f);
                        NativeFunction.CallByName<uint>("SET_ACTIVATE_OBJECT_PHYSICS_AS_SOON_AS_IT_IS_UNFROZEN", obj, true);

                        // Even split: Next(0, 2) returns 0 or 1.
                        if (Globals.Random.Next(0, 2) == 1)
                        {
                            TrashBags1.Add(obj);
                        }
                        else
                        {
                            TrashBags2.Add(obj);
                        }

                        Rage.Blip blip = new Blip(obj);
                        blip.Color = Color.ForestGreen;
                        blip.Scale = 0.575f;
                        TrashBagsBlips.Add(blip);
                    }
                }
            }

            // Create does not clear the lists, so calling it twice adds more bags and replaces the
            // Blip reference.
            Blip = new Blip(BlipPosition);
            Blip.Color = Color.Yellow;
            Blip.EnableRoute(Color.Yellow);
        }

        public void CleanUp()
        {
            // Bags still present are dismissed rather than deleted, leaving their removal to the
            // game.
            foreach (Rage.Object trashBag in TrashBags1)
            {
                if (trashBag.Exists())
                {
                    trashBag.Dismiss();
                }
            }

            foreach (Rage.Object trashBag in TrashBags2)
            {
                if (trashBag.Exists())
                {
                    trashBag.Dismiss();
                }
            }

            foreach (Blip blip in TrashBagsBlips)
            {
                if (blip.Exists())
                {
                    blip.Delete();
                }
            }

            if (Blip.Exists())
            {
                Blip.Delete();
            }
        }
    }

    public class StopBase
    {
        public List<Vector3> TrashBagsSpawnPosition;
        public Vector3 BlipPosition;
    }
}
