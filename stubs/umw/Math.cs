// Stand-in for the maker's engine "umw" (absent from this repository): the value types that the game's
// files use, with only the members they call. Written from the game's callers, not from the engine.
namespace umw.Math { }
namespace umw.Extension { }

namespace umw
{
    public struct Vector2D
    {
        public float X, Y;

        public Vector2D(float x, float y)
        {
            X = x;
            Y = y;
        }

        public static Vector2D operator +(Vector2D a, Vector2D b) { return new Vector2D(a.X + b.X, a.Y + b.Y); }
        public static Vector2D operator -(Vector2D a, Vector2D b) { return new Vector2D(a.X - b.X, a.Y - b.Y); }
        public static Vector2D operator -(Vector2D a) { return new Vector2D(-a.X, -a.Y); }
        public static Vector2D operator *(Vector2D a, float f) { return new Vector2D(a.X * f, a.Y * f); }
        public static Vector2D operator *(float f, Vector2D a) { return new Vector2D(a.X * f, a.Y * f); }
        public static Vector2D operator /(Vector2D a, float f) { return new Vector2D(a.X / f, a.Y / f); }
        public static bool operator ==(Vector2D a, Vector2D b) { return a.X == b.X && a.Y == b.Y; }
        public static bool operator !=(Vector2D a, Vector2D b) { return !(a == b); }
        public override bool Equals(object o) { return o is Vector2D && (Vector2D)o == this; }
        public override int GetHashCode() { return X.GetHashCode() ^ (Y.GetHashCode() * 31); }
        public override string ToString() { return "(" + X + ", " + Y + ")"; }

        public float Length()
        {
            return (float)System.Math.Sqrt(X * X + Y * Y);
        }

        public void Normalize()
        {
            float l = Length();
            if (l > 0)
            {
                X /= l;
                Y /= l;
            }
        }
    }

    public struct Point2D
    {
        public int X, Y;

        public Point2D(int x, int y)
        {
            X = x;
            Y = y;
        }
    }

    public struct RectF
    {
        public float X, Y, Width, Height;

        public RectF(float x, float y, float width, float height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }
    }

    public struct Color
    {
        public float R, G, B, A;

        public Color(float r, float g, float b, float a)
        {
            R = r;
            G = g;
            B = b;
            A = a;
        }

        public static readonly Color White = new Color(1, 1, 1, 1);
        public static readonly Color Black = new Color(0, 0, 0, 1);
        public static readonly Color Red = new Color(1, 0, 0, 1);
        public static readonly Color Green = new Color(0, 1, 0, 1);
        public static readonly Color Blue = new Color(0, 0, 1, 1);
        public static readonly Color Yellow = new Color(1, 1, 0, 1);
        public static readonly Color Gray = new Color(0.5f, 0.5f, 0.5f, 1);
    }
}
