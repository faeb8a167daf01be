/*
 * A vehicle spawned with the trash2 model at a given position and heading.
 */
using Rage;

namespace San_Andreas_TrashMaster.Entities.Vehicles
{
    public class TrashTruck : Rage.Vehicle
    {
        public TrashTruck(Vector3 spawnPosition, float heading) : base(new Model("trash2"), spawnPosition, heading)
        {

        }
    }
}
