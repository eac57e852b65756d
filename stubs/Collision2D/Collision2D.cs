// A small working replacement for the Collision2D library of the game's maker, which is absent from
// this repository. It is written from the game's callers and holds only the members they call; it is
// not the original. Shapes are kept in a plain list and every query is computed for real from the
// shapes' overlap at the moment it is asked.
//
// Positions are the shape's CENTRE (Body.cs, BodyActor2D.GetHitRectangleObjects "CenterPos", and the
// push-out code "r.PosY - pos.Y - (r.Height / 2 + rec.Height / 2)" in Player.cs / EnemyFairy.cs).
//
// A shape is found by a query when all of these hold:
//  - it is not released and its IsHit is true (PushSwitch, VanishFloor, Shutter, a dead player set
//    IsHit = false to drop out of the others' queries while still asking their own);
//  - it overlaps the query area by more than a touch: shapes whose edges only meet are not found
//    (the air blower probes 64 wide centred on a 64 grid, EntityStage_Gimmick.cs CheckFuta, and would
//    always see its neighbouring chips; a standing player rests 1 px into the floor, Player.cs "+ 1");
//  - (query.TypeMask & shape.TypeGroup) != 0 and (shape.TypeMask & query.TypeGroup) != 0: both sides
//    accept each other. Callers choose the asker's group on purpose for this (Tenko.cs CheckSmashBomb
//    asks as 64 to pass a bomb's mask 240; VanishFloor asks as 64 so map chips, mask 787, never count;
//    the mask bit 128 "Arm" is what makes enemies, boxes and Gumi (64, 128) catchable by the arm).
// Teams never exclude: shapes are created without a team, so each belongs to every team, and a query
// with Team.NULL (EnemyGenerator.cs) or Team.System (Tenko.cs) still finds what it looks for.
using System;
using System.Collections.Generic;

namespace Collision2D
{
    [Flags]
    public enum Team : ushort
    {
        NULL = 0,
        Team1 = 0x0001, Team2 = 0x0002, Team3 = 0x0004, Team4 = 0x0008,
        Team5 = 0x0010, Team6 = 0x0020, Team7 = 0x0040, Team8 = 0x0080,
        Team0 = 0x0100,
        LevelGimic = 0x0200,
        System = 0x8000,
        ALL = 0xFFFF,
    }

    // A shape's type-group bits, as the Group that ObjectAttribute takes.
    public enum Group : ushort
    {
    }

    public struct ObjectAttribute
    {
        public ushort TypeGroup, TypeMask;
        public Team Team, TeamMask;

        // The group argument is accepted for the callers' sake; the struct keeps exactly four fields
        // because callers assign them one by one on an unassigned local (Player.cs).
        public ObjectAttribute(ushort typeGroup, ushort typeMask, Team team, Team teamMask, Group group)
        {
            TypeGroup = typeGroup;
            TypeMask = typeMask;
            Team = team;
            TeamMask = teamMask;
        }
    }

    public abstract class CollisionObject
    {
        public float PosX, PosY;
        public object UserData;
        public bool IsHit { get; set; } = true;
        internal bool Released;
        private readonly ushort typeGroup, typeMask;

        internal CollisionObject(ushort typeGroup, ushort typeMask)
        {
            this.typeGroup = typeGroup;
            this.typeMask = typeMask;
        }

        public Group Group
        {
            get { return (Collision2D.Group)typeGroup; }
        }

        public ushort GetTypeGroup()
        {
            return typeGroup;
        }

        public ushort GetTypeMask()
        {
            return typeMask;
        }

        public void Release()
        {
            Released = true;
        }

        internal abstract bool Overlaps(ref Probe p);
    }

    public class ObjectRectangle : CollisionObject
    {
        public float Width, Height;

        internal ObjectRectangle(float width, float height, ushort typeGroup, ushort typeMask)
            : base(typeGroup, typeMask)
        {
            Width = width;
            Height = height;
        }

        internal override bool Overlaps(ref Probe p)
        {
            float hw = Width / 2, hh = Height / 2;
            if (p.IsCircle)
            {
                return Probe.CircleHitsBox(p.X, p.Y, p.R, PosX, PosY, hw, hh, 1, 0);
            }
            // Separating axes: the two of this axis-aligned box, then the two of the query rectangle.
            float dx = PosX - p.X, dy = PosY - p.Y;
            float c = Math.Abs(p.Cos), s = Math.Abs(p.Sin);
            return Math.Abs(dx) < hw + p.Hw * c + p.Hh * s
                && Math.Abs(dy) < hh + p.Hw * s + p.Hh * c
                && Math.Abs(dx * p.Cos + dy * p.Sin) < p.Hw + hw * c + hh * s
                && Math.Abs(-dx * p.Sin + dy * p.Cos) < p.Hh + hw * s + hh * c;
        }
    }

    public class ObjectCircle : CollisionObject
    {
        public float Radius;

        internal ObjectCircle(float radius, ushort typeGroup, ushort typeMask)
            : base(typeGroup, typeMask)
        {
            Radius = radius;
        }

        internal override bool Overlaps(ref Probe p)
        {
            if (p.IsCircle)
            {
                float dx = PosX - p.X, dy = PosY - p.Y, r = Radius + p.R;
                return dx * dx + dy * dy < r * r;
            }
            return Probe.CircleHitsBox(PosX, PosY, Radius, p.X, p.Y, p.Hw, p.Hh, p.Cos, p.Sin);
        }
    }

    // The area a query asks about: a rectangle (centre, half sizes, rotation) or a circle.
    internal struct Probe
    {
        public float X, Y, Hw, Hh, Cos, Sin, R;
        public bool IsCircle;

        // Does the circle overlap the box centred on (bx, by) with the given half sizes and rotation?
        public static bool CircleHitsBox(float cx, float cy, float r, float bx, float by, float hw, float hh,
            float cos, float sin)
        {
            float dx = cx - bx, dy = cy - by;
            float lx = dx * cos + dy * sin, ly = -dx * sin + dy * cos;
            float ex = lx - Math.Max(-hw, Math.Min(hw, lx)), ey = ly - Math.Max(-hh, Math.Min(hh, ly));
            return ex * ex + ey * ey < r * r;
        }
    }

    public class Manager : IDisposable
    {
        private readonly List<CollisionObject> shapes = new List<CollisionObject>();

        // The original's space (origin, side length, layers) would drive a spatial grid; a list is enough.
        public Manager(float x, float y, float sideLength, byte layers)
        {
        }

        public ObjectRectangle CreateRectangle(float width, float height, ushort typeGroup, ushort typeMask)
        {
            var rect = new ObjectRectangle(width, height, typeGroup, typeMask);
            shapes.Add(rect);
            return rect;
        }

        public void GetHitRectangle(float x, float y, float width, float height, ref ObjectAttribute attribute,
            ref CollisionObject[] buffer, ref int count)
        {
            GetHitRectangle(x, y, width, height, 0, ref attribute, ref buffer, ref count);
        }

        // angle in radians, turning the rectangle about its centre.
        public void GetHitRectangle(float x, float y, float width, float height, float angle,
            ref ObjectAttribute attribute, ref CollisionObject[] buffer, ref int count)
        {
            var p = new Probe { X = x, Y = y, Hw = width / 2, Hh = height / 2, Cos = 1, Sin = 0 };
            if (angle != 0)
            {
                p.Cos = (float)Math.Cos(angle);
                p.Sin = (float)Math.Sin(angle);
            }
            Find(ref p, ref attribute, ref buffer, ref count);
        }

        public void GetHitCircle(float x, float y, float radius, ref ObjectAttribute attribute,
            ref CollisionObject[] buffer, ref int count)
        {
            var p = new Probe { X = x, Y = y, R = radius, IsCircle = true };
            Find(ref p, ref attribute, ref buffer, ref count);
        }

        // Called once a frame after the bodies moved (World.Calculate). Queries read the shapes' current
        // positions directly, so all that is left to do is forget the released shapes.
        public void Calculation(bool flag)
        {
            shapes.RemoveAll(s => s.Released);
        }

        public void Dispose()
        {
            foreach (var s in shapes)
            {
                s.Release();
            }
            shapes.Clear();
        }

        private void Find(ref Probe p, ref ObjectAttribute attribute, ref CollisionObject[] buffer, ref int count)
        {
            var found = new List<CollisionObject>();
            foreach (var s in shapes)
            {
                if (!s.Released && s.IsHit
                    && (attribute.TypeMask & s.GetTypeGroup()) != 0
                    && (s.GetTypeMask() & attribute.TypeGroup) != 0
                    && s.Overlaps(ref p))
                {
                    found.Add(s);
                }
            }
            if (buffer == null || buffer.Length < found.Count)
            {
                buffer = new CollisionObject[found.Count];
            }
            found.CopyTo(buffer);
            count = found.Count;
        }
    }
}
