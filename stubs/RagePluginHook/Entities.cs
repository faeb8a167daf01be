// Stand-in for RAGE Plugin Hook's entities and the game world behind them (not the real SDK).
// Entities keep their place, heading, model, health and speed; a ped in a vehicle and an attached
// object follow the entity they belong to. Delete and Dismiss end an entity.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Rage.Native;

namespace Rage
{
    public interface IHandleable
    {
        bool IsValid();
    }

    public static class Extensions
    {
        /// <summary>
        /// Null-safe: a null or ended handle does not exist.
        /// </summary>
        public static bool Exists(this IHandleable handleable)
        {
            return handleable != null && handleable.IsValid();
        }
    }

    public struct Model
    {
        public Model(string name)
        {
            Name = name;
            Hash = 0;
            // The game's hash of a model name: Jenkins one-at-a-time over the lower-case name.
            foreach (char c in name.ToLowerInvariant())
            {
                Hash += c;
                Hash += Hash << 10;
                Hash ^= Hash >> 6;
            }
            Hash += Hash << 3;
            Hash ^= Hash >> 11;
            Hash += Hash << 15;
        }

        public Model(uint hash)
        {
            Name = null;
            Hash = hash;
        }

        public string Name { get; }
        public uint Hash { get; }

        public static implicit operator Model(string name)
        {
            return new Model(name);
        }

        public static bool operator ==(Model a, Model b)
        {
            return a.Hash == b.Hash;
        }

        public static bool operator !=(Model a, Model b)
        {
            return a.Hash != b.Hash;
        }

        public override bool Equals(object obj)
        {
            return obj is Model other && other.Hash == Hash;
        }

        public override int GetHashCode()
        {
            return (int)Hash;
        }

        public override string ToString()
        {
            return Name ?? "0x" + Hash.ToString("X8");
        }
    }

    public abstract class Entity : IHandleable
    {
        private static uint _nextHandle = 1;
        private Vector3 _position;
        private float _heading;
        private bool _ended;
        /// <summary>
        /// The vehicle a ped sits in, or the entity an object is attached to.
        /// </summary>
        internal Entity Parent;
        internal Vector3 ParentOffset;

        protected Entity(Model model, Vector3 position, float heading)
        {
            Handle = _nextHandle++;
            Model = model;
            _position = position;
            Heading = heading;
            World.Entities.Add(this);
        }

        public uint Handle { get; }
        public Model Model { get; set; }
        public int Health { get; set; } = 1000;
        public float Speed { get; internal set; }
        public bool IsPositionFrozen { get; set; }

        public Vector3 Position
        {
            get { return Parent != null ? Parent.GetOffsetPosition(ParentOffset) : _position; }
            set
            {
                Unparent();
                _position = value;
            }
        }

        /// <summary>
        /// The game's heading in degrees: 0 faces north (+Y) and 90 faces west (-X).
        /// </summary>
        public float Heading
        {
            get { return Parent != null ? Parent.Heading : _heading; }
            set { _heading = (value % 360f + 360f) % 360f; }
        }

        public Rotator Rotation
        {
            get { return new Rotator(0f, 0f, Heading); }
        }

        public Vector3 ForwardVector
        {
            get { return GetOffsetPosition(Vector3.WorldNorth) - Position; }
        }

        /// <summary>
        /// A point in the entity's own frame: X to its right, Y ahead of it, Z up.
        /// </summary>
        public Vector3 GetOffsetPosition(Vector3 offset)
        {
            double heading = Heading * Math.PI / 180.0;
            float cos = (float)Math.Cos(heading);
            float sin = (float)Math.Sin(heading);
            return Position + new Vector3(offset.X * cos - offset.Y * sin, offset.X * sin + offset.Y * cos, offset.Z);
        }

        public bool IsValid()
        {
            return !_ended;
        }

        public void Delete()
        {
            if (_ended) return;
            Unparent();
            // What sat in or hung on this entity stays where it was.
            foreach (Entity child in World.Entities.Where(e => e.Parent == this).ToList())
                child.Unparent();
            _ended = true;
            World.Entities.Remove(this);
        }

        /// <summary>
        /// The plugin no longer needs the entity, so the game removes it.
        /// </summary>
        public void Dismiss()
        {
            Delete();
        }

        internal void Unparent()
        {
            if (Parent == null) return;
            _position = Position;
            _heading = Heading;
            Parent = null;
        }

        public static implicit operator bool(Entity entity)
        {
            return entity.Exists();
        }
    }

    public class Ped : Entity
    {
        public Ped(Model model, Vector3 position, float heading) : base(model, position, heading)
        {
            Tasks = new TaskInvoker(this);
            RelationshipGroup = new RelationshipGroup("CIVMALE");
        }

        public TaskInvoker Tasks { get; }
        public RelationshipGroup RelationshipGroup { get; set; }
        public bool BlockPermanentEvents { get; set; }
        internal int SeatIndex;

        public bool IsAlive
        {
            get { return Health > 0; }
        }

        internal Vehicle CurrentVehicle
        {
            get { return Parent as Vehicle; }
        }

        public bool IsInAnyVehicle(bool atGetIn)
        {
            return CurrentVehicle != null;
        }

        public bool IsInVehicle(Vehicle vehicle, bool atGetIn)
        {
            return CurrentVehicle != null && CurrentVehicle == vehicle;
        }

        public void Resurrect()
        {
            Health = 1000;
        }

        public void WarpIntoVehicle(Vehicle vehicle, int seatIndex)
        {
            Unparent();
            Parent = vehicle;
            ParentOffset = Vector3.Zero;
            SeatIndex = seatIndex;
        }

        public int GetBoneIndex(PedBoneId boneId)
        {
            return (int)boneId;
        }

        /// <summary>
        /// Gets out on the vehicle's left side.
        /// </summary>
        internal void LeaveVehicle()
        {
            if (CurrentVehicle != null)
                Position = CurrentVehicle.GetOffsetPosition(new Vector3(-2f, 0f, 0f));
        }

        /// <summary>
        /// One frame's walk toward the target; true once the ped is within the given distance.
        /// </summary>
        internal bool WalkTo(Vector3 target, float speed, float seconds, float within)
        {
            Vector3 way = target - Position;
            float distance = way.Length();
            if (distance <= within) return true;
            Heading = MathHelper.ConvertDirectionToHeading(way);
            float step = Math.Min(speed * seconds, distance - within);
            Position = Position + Vector3.Normalize(way) * step;
            Speed = speed;
            return distance - step <= within;
        }
    }

    public class Vehicle : Entity
    {
        public Vehicle(Model model, Vector3 position, float heading) : base(model, position, heading)
        {
            Mods = new VehicleModifications();
        }

        public VehicleModifications Mods { get; }
        public float TopSpeed { get; set; } = 30f;
        public VehicleIndicatorLightsStatus IndicatorLightsStatus { get; set; }
        internal int PrimaryColor;
        internal int SecondaryColor;
        internal readonly SortedSet<int> OpenDoors = new SortedSet<int>();

        /// <summary>
        /// One frame's drive toward the target; true once the vehicle stands within the stop range.
        /// </summary>
        internal bool DriveTo(Vector3 target, float speed, float stopRange, float seconds)
        {
            Vector3 way = target - Position;
            float distance = way.Length();
            if (distance > stopRange)
            {
                Heading = MathHelper.ConvertDirectionToHeading(way);
                Position = Position + Vector3.Normalize(way) * Math.Min(speed * seconds, distance);
                Speed = speed;
            }
            if (Vector3.Distance(Position, target) > stopRange) return false;
            Speed = 0f;
            return true;
        }
    }

    /// <summary>
    /// The stand-in's vehicles take no mods, so the kit changes nothing.
    /// </summary>
    public sealed class VehicleModifications
    {
        public void InstallModKit()
        {
        }
    }

    public class Object : Entity
    {
        public Object(Model model, Vector3 position) : base(model, position, 0f)
        {
        }

        public bool IsAttached()
        {
            return Parent != null;
        }

        /// <summary>
        /// The object follows the entity at the offset; the stand-in's peds have no bones to place it on.
        /// </summary>
        public void AttachToEntity(Entity entity, int boneIndex, Vector3 offset, Rotator rotation)
        {
            Unparent();
            Parent = entity;
            ParentOffset = offset;
        }

        public void Detach()
        {
            Unparent();
        }
    }

    public class Blip : IHandleable
    {
        private readonly Entity _entity;
        private readonly Vector3 _position;
        private bool _deleted;
        internal bool IsRouteEnabled;

        public Blip(Entity entity)
        {
            _entity = entity;
            World.Blips.Add(this);
        }

        public Blip(Vector3 position)
        {
            _position = position;
            World.Blips.Add(this);
        }

        public BlipSprite Sprite { get; set; } = BlipSprite.Standard;
        public float Scale { get; set; } = 1f;
        public Color Color { get; set; } = Color.White;

        internal Vector3 Position
        {
            get { return _entity != null ? _entity.Position : _position; }
        }

        public void EnableRoute(Color color)
        {
            IsRouteEnabled = true;
        }

        public void Delete()
        {
            _deleted = true;
            World.Blips.Remove(this);
        }

        /// <summary>
        /// An entity's blip goes with its entity.
        /// </summary>
        public bool IsValid()
        {
            return !_deleted && (_entity == null || _entity.IsValid());
        }
    }

    /// <summary>
    /// A camera of RAGE Plugin Hook's own; creating an active one hands the view back from the
    /// scripted cameras.
    /// </summary>
    public class Camera
    {
        public Camera(bool active)
        {
            if (active)
                NativeFunction.CallByName<uint>("RENDER_SCRIPT_CAMS", false, 0, 3000, 1, 0);
        }

        public Vector3 Position { get; set; }
        public float FOV { get; set; }

        /// <summary>
        /// The stand-in renders no view, so the camera's turn changes nothing.
        /// </summary>
        public void SetRotationYaw(float yaw)
        {
        }

        public void Delete()
        {
        }
    }

    public sealed class RelationshipGroup
    {
        public RelationshipGroup(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    public sealed class Player
    {
        internal Player()
        {
            Character = new Ped(new Model("player_zero"), Vector3.Zero, 0f) { RelationshipGroup = new RelationshipGroup("PLAYER") };
        }

        public Ped Character { get; }

        public Model Model
        {
            get { return Character.Model; }
            set { Character.Model = value; }
        }
    }

    public static class World
    {
        internal static readonly List<Entity> Entities = new List<Entity>();
        internal static readonly List<Blip> Blips = new List<Blip>();
        private static uint _nextSpeedZone = 1;

        public static Object[] GetAllObjects()
        {
            return Entities.OfType<Object>().ToArray();
        }

        /// <summary>
        /// The stand-in has no streets to look at, so the point itself is the street position.
        /// </summary>
        public static Vector3 GetNextPositionOnStreet(Vector3 position)
        {
            return position;
        }

        /// <summary>
        /// The stand-in has no traffic to slow, so a speed zone is only a new handle.
        /// </summary>
        public static uint AddSpeedZone(Vector3 position, float radius, float speed)
        {
            return _nextSpeedZone++;
        }

        public static void RemoveSpeedZone(uint handle)
        {
        }

        /// <summary>
        /// Moves every ped's tasks on by one frame.
        /// </summary>
        internal static void Tick(float seconds)
        {
            foreach (Ped ped in Entities.OfType<Ped>().ToList())
                ped.Tasks.Tick(seconds);
        }
    }
}
