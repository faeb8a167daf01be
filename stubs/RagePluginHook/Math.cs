// Stand-in for RAGE Plugin Hook's math types (not the real SDK): the vector, rotator and helper
// members the plugin calls. Vector3 keeps public X, Y and Z so XmlSerializer reads and writes it.
using System;

namespace Rage
{
    public struct Vector3
    {
        public float X;
        public float Y;
        public float Z;

        public Vector3(float x, float y, float z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public static readonly Vector3 Zero = new Vector3(0f, 0f, 0f);
        public static readonly Vector3 WorldUp = new Vector3(0f, 0f, 1f);
        public static readonly Vector3 WorldNorth = new Vector3(0f, 1f, 0f);
        public static readonly Vector3 WorldSouth = new Vector3(0f, -1f, 0f);
        public static readonly Vector3 WorldEast = new Vector3(1f, 0f, 0f);
        public static readonly Vector3 WorldWest = new Vector3(-1f, 0f, 0f);

        public float Length()
        {
            return (float)Math.Sqrt(X * X + Y * Y + Z * Z);
        }

        public void Normalize()
        {
            this = Normalize(this);
        }

        public static Vector3 Normalize(Vector3 vector)
        {
            float length = vector.Length();
            return length > 0f ? vector * (1f / length) : Zero;
        }

        public static float Distance(Vector3 a, Vector3 b)
        {
            return (a - b).Length();
        }

        public static Vector3 operator +(Vector3 a, Vector3 b)
        {
            return new Vector3(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        }

        public static Vector3 operator -(Vector3 a, Vector3 b)
        {
            return new Vector3(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        }

        public static Vector3 operator *(Vector3 a, float scale)
        {
            return new Vector3(a.X * scale, a.Y * scale, a.Z * scale);
        }

        public override string ToString()
        {
            return FormattableString.Invariant($"({X:0.00}, {Y:0.00}, {Z:0.00})");
        }
    }

    public struct Rotator
    {
        public float Pitch;
        public float Roll;
        public float Yaw;

        public Rotator(float pitch, float roll, float yaw)
        {
            Pitch = pitch;
            Roll = roll;
            Yaw = yaw;
        }

        public static readonly Rotator Zero = new Rotator(0f, 0f, 0f);
    }

    public static class MathHelper
    {
        internal static readonly Random Random = new Random();

        public static float GetRandomSingle(float minimum, float maximum)
        {
            return minimum + (float)Random.NextDouble() * (maximum - minimum);
        }

        /// <summary>
        /// The game's heading of a direction: 0 faces north (+Y) and 90 faces west (-X).
        /// </summary>
        public static float ConvertDirectionToHeading(Vector3 direction)
        {
            double heading = Math.Atan2(-direction.X, direction.Y) * 180.0 / Math.PI;
            return (float)(heading < 0 ? heading + 360.0 : heading);
        }
    }
}
