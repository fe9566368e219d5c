// Stand-in for the Unity engine: its value types and the Mathf calls the scripts make.
namespace UnityEngine
{
    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }
    }

    public struct Vector2Int
    {
        public int x;
        public int y;
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b) : this(r, g, b, 1f)
        {
        }

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color blue
        {
            get { return new Color(0f, 0f, 1f); }
        }
    }

    public static class Mathf
    {
        public static int FloorToInt(float f)
        {
            return (int)System.Math.Floor(f);
        }

        public static float Abs(float f)
        {
            return System.Math.Abs(f);
        }
    }
}
