using System;
using Rage;
using Rage.Native;
using San_Andreas_TrashMaster.Enums;

namespace San_Andreas_TrashMaster.Util
{
    public static class Extensions
    {
        public static void SetColors(this Vehicle vehicle, EPaint primary, EPaint secondary)
        {
            NativeFunction.CallByName<uint>("SET_VEHICLE_COLOURS", vehicle, (int)primary, (int)secondary);
        }

        public static VehicleColors GetColors(this Vehicle vehicle)
        {
            int primary, secondary;
            NativeFunction.Natives.GET_VEHICLE_COLOURS(vehicle, out primary, out secondary);
            return new VehicleColors { SecondaryColor = (EPaint)secondary };
        }

        /// <summary>
        /// A random point on the ground plane within the radius of the position.
        /// </summary>
        public static Vector3 AroundPosition(this Vector3 position, float radius)
        {
            double angle = Globals.Random.NextDouble() * 2.0 * Math.PI;
            float distance = (float)Globals.Random.NextDouble() * radius;
            return position + new Vector3((float)Math.Cos(angle) * distance, (float)Math.Sin(angle) * distance, 0f);
        }

        /// <summary>
        /// The heading of the road node closest to the position.
        /// </summary>
        public static float GetClosestVehicleNodeHeading(this Vector3 position)
        {
            Vector3 node;
            float heading;
            NativeFunction.Natives.GET_CLOSEST_VEHICLE_NODE_WITH_HEADING(position.X, position.Y, position.Z, out node, out heading, 1, 3f, 0);
            return heading;
        }

        /// <summary>
        /// The game heading (0 north, 90 west) that turns the ped to face the entity.
        /// </summary>
        public static float GetHeadingTowardsEntity(this Ped ped, Entity entity)
        {
            return MathHelper.ConvertDirectionToHeading(entity.Position - ped.Position);
        }
    }

    public struct VehicleColors
    {
        public EPaint SecondaryColor;
    }
}
