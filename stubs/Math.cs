// Stand-in for Unity's vectors and maths, not the engine: only what src/ calls.
namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z = 0f) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 up => new Vector3(0f, 1f);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y);

        public static float Distance(Vector3 a, Vector3 b)
        {
            Vector3 d = a - b;
            return (float)System.Math.Sqrt(d.x * d.x + d.y * d.y + d.z * d.z);
        }
    }

    /// <summary>
    /// The stub's Quaternion carries no values; Unity's holds x, y, z and w.
    /// </summary>
    public struct Quaternion { }

    public static class Mathf
    {
        public static float Abs(float f) => System.Math.Abs(f);
        public static float Lerp(float a, float b, float t) => a + (b - a) * System.Math.Clamp(t, 0f, 1f);
        public static int RoundToInt(float f) => (int)System.Math.Round(f);
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();

        // The cast to float can round up to max, so both ends can come out.
        public static float Range(float min, float max) => (float)(min + random.NextDouble() * (max - min));

        // max is left out.
        public static int Range(int min, int max) => random.Next(min, max);
    }
}
