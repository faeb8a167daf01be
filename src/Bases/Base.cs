/*
 * Models a purchasable base: four preset static instances hold truck spawn, select-menu and
 * entrance coordinates plus a name and price. Public position, name and price fields take part in
 * XML serialization, while the truck, the two blips and the ownership flag are runtime state
 * marked XmlIgnore. CheckOwnedBases marks each base in Globals.Bases as owned when its Name
 * appears in the save's OwnedBases, and CleanUp deletes whatever entities a base still holds.
 */
using System;
using System.Linq;
using System.Xml.Serialization;

using Rage;

using San_Andreas_TrashMaster.Entities.Vehicles;

namespace San_Andreas_TrashMaster.Bases
{
    /// <summary>
    /// Name is the only key tying a base to saved ownership, so two bases sharing a Name are always
    /// owned or unowned together.
    /// </summary>
    public class Base
    {
        /// <summary>
        /// First preset; the runtime fields are written out as null and false to match a base that
        /// has not been bought or spawned.
        /// </summary>
        private static Base _defaultBase = new Base()
        {
            TruckSpawnPosition = new Vector3(-430.00f, -1702.96f, 19.00f),
            TruckSpawnHeading = 218.00f,
            SelectMenuPlayerPosition = new Vector3(-469.61f, -1719.78f, 17.60f),
            SelectMenuPlayerHeading = 284.40f,
            EntranceMarkerPosition = new Vector3(-429.00f, -1728.1112f, 19.78f),
            Truck = null,
            TruckBlip = null,
            BaseBlip = null,
            IsOwned = false,
            Name = "Recycling Salvage & Strap",
            Price = 5799.99f
        };

        private static Base _defaultBase2 = new Base()
        {
            TruckSpawnPosition = new Vector3(-364.23f, -1555.03f, 25.75f),
            TruckSpawnHeading = 194.62f,
            SelectMenuPlayerPosition = new Vector3(-336.90f, -1555.43f, 25.23f),
            SelectMenuPlayerHeading = 149.40f,
            EntranceMarkerPosition = new Vector3(-349.58f, -1569.72f, 25.23f),
            Truck = null,
            TruckBlip = null,
            BaseBlip = null,
            IsOwned = false,
            Name = "South L.S. Recycling & Document Destruction",
            Price = 4999.99f
        };

        private static Base _defaultBase3 = new Base()
        {
            TruckSpawnPosition = new Vector3(1548.23f, -2077.80f, 77.10f),
            TruckSpawnHeading = 16.22f,
            SelectMenuPlayerPosition = new Vector3(1521.90f, -2114.34f, 76.77f),
            SelectMenuPlayerHeading = 271.18f,
            EntranceMarkerPosition = new Vector3(1515.64f, -2138.07f, 76.76f),
            Truck = null,
            TruckBlip = null,
            BaseBlip = null,
            IsOwned = false,
            Name = "El Burro Heights Recycling Plant",
            Price = 8999.99f
        };

        private static Base _defaultBase4 = new Base()
        {
            TruckSpawnPosition = new Vector3(2051.26f, 3180.99f, 45.14f),
            TruckSpawnHeading = 115.62f,
            SelectMenuPlayerPosition = new Vector3(2049.97f, 3204.68f, 45.19f),
            SelectMenuPlayerHeading = 149.51f,
            EntranceMarkerPosition = new Vector3(2039.68f, 3183.42f, 45.24f),
            Truck = null,
            TruckBlip = null,
            BaseBlip = null,
            IsOwned = false,
            Name = "Grand Senora Desert Garbage Dump",
            Price = 4049.99f
        };

        /// <summary>
        /// Excluded from XML, so a deserialized Base starts with null handles and IsOwned false
        /// until code sets them.
        /// </summary>
        [XmlIgnore] public TrashTruck Truck;
        [XmlIgnore] public Blip TruckBlip;
        [XmlIgnore] public Blip BaseBlip;
        [XmlIgnore] public bool IsOwned = false;

        /// <summary>
        /// These public, non-ignored fields form the XML representation of a base.
        /// </summary>
        public Vector3 TruckSpawnPosition;
        public float TruckSpawnHeading;
        public Vector3 SelectMenuPlayerPosition;
        public float SelectMenuPlayerHeading;
        public Vector3 EntranceMarkerPosition;
        public String Name;
        public float Price;

        /// <summary>
        /// The setter replaces the shared instance. LoadBases reads the property, so the next load
        /// lists and checks the replacement.
        /// </summary>
        public static Base DefaultBase
        {
            get { return _defaultBase; }
            set { _defaultBase = value; }
        }

        /// <summary>
        /// Follows the same pattern as DefaultBase for the second preset; assigning swaps the
        /// shared instance rather than editing the old one.
        /// </summary>
        public static Base DefaultBase2
        {
            get { return _defaultBase2; }
            set { _defaultBase2 = value; }
        }

        public static Base DefaultBase3
        {
            get { return _defaultBase3; }
            set { _defaultBase3 = value; }
        }

        public static Base DefaultBase4
        {
            get { return _defaultBase4; }
            set { _defaultBase4 = value; }
        }

        /// <summary>
        /// Reads SaveFunct.SaveInstance.OwnedBases at call time and overwrites IsOwned on every
        /// listed base, so a name missing from the save clears a flag that was previously set.
        /// </summary>
        public static void CheckOwnedBases()
        {
            // Matching is exact string equality on Name; a save entry that differs only in case or
            // spacing leaves the base unowned.
            foreach (Base b in Globals.Bases)
                b.IsOwned = SaveFunct.SaveInstance.OwnedBases.Contains(b.Name);
        }

        /// <summary>
        /// Deletes the truck and both blips, each only when Exists() reports it, so handles already
        /// removed are skipped; the fields themselves are not reset.
        /// </summary>
        public void CleanUp()
        {
            if (Truck.Exists()) Truck.Delete();
            if (TruckBlip.Exists()) TruckBlip.Delete();
            if (BaseBlip.Exists()) BaseBlip.Delete();
        }
    }
}
