/*
 * A helper ped walks to a loose bag, picks it up into its right hand, carries it to a point behind
 * the truck and throws it in, deleting the bag. PickTrash must come first: it sets HasPickedTrash,
 * and DropTrash does nothing without it. Both methods block with yields and sleeps, so they must
 * run on a GameFiber. DropTrash shares Globals.IsSomeoneDroppingTrash with every other helper so
 * that only one of them throws at a time.
 */
using Rage;
using Rage.Native;
using San_Andreas_TrashMaster.Entities.Objects;
using San_Andreas_TrashMaster.Entities.Vehicles;
using San_Andreas_TrashMaster.Util;
using System;

namespace San_Andreas_TrashMaster.Entities.Peds
{
    public class GarbageMan : Rage.Ped
    {
        public static readonly AnimationFlags SingleUpperBodyAnimationFlags = (AnimationFlags)131072;

        /// <summary>
        /// Set by PickTrash once the bag is attached, and cleared after the throw.
        /// </summary>
        public bool HasPickedTrash;

        public GarbageMan(Vector3 spawnPoint, float heading) : base(new Model("s_m_y_garbage"), spawnPoint, heading)
        {
            this.RelationshipGroup = Globals.RelationGroup;
        }

        /// <summary>
        /// Returns early, leaving HasPickedTrash unchanged, if the bag is already attached,
        /// vanishes on the way, or gets attached during the pick-up animation.
        /// </summary>
        public void PickTrash(Rage.Object trashBag)
        {
            if (trashBag.IsAttached())
                return;

            Tasks.FollowNavigationMeshToPosition(trashBag.Position, this.GetHeadingTowardsEntity(trashBag), 5f);

            // Waits until the helper is within 1.75 units; the loop also ends if the bag is
            // deleted, which the next check catches.
            while (trashBag.Exists() && Vector3.Distance(trashBag.Position, this.Position) > 1.75f)
            {
                GameFiber.Yield();
            }

            if (!trashBag.Exists())
                return;

            Tasks.Clear();

            if (trashBag.Exists() && !trashBag.IsAttached())
                Tasks.AchieveHeading(this.GetHeadingTowardsEntity(trashBag)).WaitForCompletion(950);

            if (trashBag.Exists() && !trashBag.IsAttached())
                Tasks.PlayAnimation(Globals.GarbageAnimationDictionary, Globals.PickUpGarbageAnimationName, 2f, SingleUpperBodyAnimationFlags);

            // Gives the pick-up animation 715 ms before the bag is attached to the hand.
            GameFiber.Sleep(715);

            if (!trashBag.Exists() || trashBag.IsAttached())
                return;

            if (trashBag.Exists() && !trashBag.IsAttached())
            {
                trashBag.AttachToEntity(this, GetBoneIndex(PedBoneId.RightPhHand),
                    TrashBag.BagAttachOffset(trashBag.Model),
                    TrashBag.BagAttachRotation(trashBag.Model));

                Tasks.PlayAnimation(Globals.GarbageAnimationDictionary, Globals.IdleGarbageAnimationName, 1f,
                    AnimationFlags.SecondaryTask | AnimationFlags.UpperBodyOnly | AnimationFlags.Loop);

                HasPickedTrash = true;
            }
        }

        public void DropTrash(Rage.Object trashBag, TrashTruck truck)
        {
            if (!HasPickedTrash)
                return;


            bool hadToWait = false;
            // The drop point is 6.1125 units behind the truck's origin along its forward vector.
            // The arrival radius is 3 while another helper is throwing, so this one stops short,
            // and 0.8 otherwise.
            Tasks.FollowNavigationMeshToPosition(truck.Position + (truck.ForwardVector * (-6.1125f)), truck.Heading, 5f);
            while (trashBag.Exists() && Vector3.Distance(truck.Position + (truck.ForwardVector * (-6.1125f)), this.Position) >
                   (Globals.IsSomeoneDroppingTrash ? 3f : 0.8f))
            {
                GameFiber.Yield();
            }

            Tasks.AchieveHeading(this.GetHeadingTowardsEntity(truck)).WaitForCompletion(1250);
            if (Globals.IsSomeoneDroppingTrash)
            {
                hadToWait = true;
                // Stands still indefinitely until the other helper clears the flag.
                Tasks.StandStill(-1);
            }

            while (Globals.IsSomeoneDroppingTrash)
            {
                GameFiber.Yield();
            }

            // The flag is set as soon as the wait ends. Its check and its set are not atomic, but
            // fibers only switch at yields, so no other helper runs in between.
            Globals.IsSomeoneDroppingTrash = true;

            // After waiting, the helper walks in from the 3-unit spot to the exact 0.8-unit drop
            // point and turns again.
            if (hadToWait)
            {
                Tasks.FollowNavigationMeshToPosition(truck.Position + (truck.ForwardVector * (-6.1125f)), truck.Heading, 5f);
                while (trashBag.Exists() && Vector3.Distance(truck.Position + (truck.ForwardVector * (-6.1125f)),
                           this.Position) > 0.8f)
                {
                    GameFiber.Yield();
                }

                Tasks.AchieveHeading(this.GetHeadingTowardsEntity(truck)).WaitForCompletion(1250);
            }

            // Clears the looping carry animation 100 ms after the throw starts. This runs on a
            // separate fiber because the throw call below blocks until it finishes.
            GameFiber.StartNew(() =>
            {
                GameFiber.Sleep(100);
                Tasks.ClearSecondary();
            });

            Tasks.PlayAnimation(Globals.GarbageAnimationDictionary, Globals.ThrowGarbageAnimationName, 2f,
                SingleUpperBodyAnimationFlags).WaitForCompletion();

            // The bag is deleted only after the throw animation ends, which is what lets Route's
            // wait loops move on.
            if (trashBag.Exists())
                trashBag.Delete();
            Tasks.Clear();
            HasPickedTrash = false;
            // Releases the shared flag last, so the next helper waits out this whole throw.
            Globals.IsSomeoneDroppingTrash = false;
        }
    }
}
