// Stand-in for the maker's engine "umw" (absent from this repository): scenes, actors and movers, with the
// members and the order of calls that the game's files rely on. Written from the game's callers:
// - Core.AddScene runs the scene's OnStart at once, and AddActor the actor's: EntityStageScene.Initialize
//   reads StageUI.UCI, made in StageUI.OnStart, right after Core.AddScene(UI_S), and EffectActor.Play uses
//   the effect that its OnStart made right after Scene.AddActor (Leavatein.OnStart).
// - Each frame, a scene with IsUpdated runs OnUpdating, each live actor's OnUpdate (then its movers), OnUpdated.
// - BeVanished makes IsAlive false at once; the actor or scene is removed, and OnVanish called, at the end
//   of the frame.
using System;
using System.Collections.Generic;

namespace umw
{
    public enum CenterPosition
    {
        LeftTop,
        Center,
        LeftCenter,
        BottomRight,
    }

    public enum AlphaBlend { Trans, ADD, Min, Inverse, NULL }

    public enum EasingStart { CUBIC, BACK, StartRapidly2 }

    public enum EasingEnd { CUBIC, Quad, ELASTIC, EndSlowly2 }

    public enum Actor2DReasonForVanished { BeVanished, SceneVanished }

    /// <summary>Eases an actor's position or alpha to a target over the frames that AddMover gives.</summary>
    public class Actor2DMover
    {
        bool Alpha;
        Vector2D TargetPosition;
        float TargetAlpha;
        EasingStart Start;
        EasingEnd End;
        internal int Delay, Frames, Done;
        internal Action<Actor2D> Callback;
        Vector2D FromPosition;
        float FromAlpha;

        public static Actor2DMover EasePositionTo(Vector2D target, EasingStart start, EasingEnd end)
        {
            return new Actor2DMover { TargetPosition = target, Start = start, End = end };
        }

        public static Actor2DMover EaseAlphaTo(float alpha, EasingStart start, EasingEnd end)
        {
            return new Actor2DMover { Alpha = true, TargetAlpha = alpha, Start = start, End = end };
        }

        /// <summary>Smooth start and end: the curves' names only shape it, they are not drawn here.</summary>
        static float Ease(float t)
        {
            return t * t * (3 - 2 * t);
        }

        /// <summary>One frame; true once the move is over.</summary>
        internal bool Step(Actor2D actor)
        {
            if (Delay > 0)
            {
                Delay--;
                return false;
            }
            if (Done == 0)
            {
                FromPosition = actor.Position;
                FromAlpha = actor.Alpha;
            }
            Done++;
            float t = Frames <= 0 ? 1 : System.Math.Min(1f, (float)Done / Frames);
            float e = Ease(t);
            if (Alpha)
            {
                actor.Alpha = FromAlpha + (TargetAlpha - FromAlpha) * e;
            }
            else
            {
                actor.Position = FromPosition + (TargetPosition - FromPosition) * e;
            }
            return t >= 1;
        }
    }

    public class Actor2D
    {
        public Vector2D Position;
        public Scene2D Scene { get; internal set; }
        public int Time { get; private set; }
        public bool IsAlive { get; private set; }
        public bool IsShown { get; set; }
        public bool IsUpdated { get; set; }
        public int DrawingPriority { get; set; }
        public int Priority { get; set; }
        readonly List<Actor2DMover> Movers = new List<Actor2DMover>();

        public Actor2D()
        {
            IsAlive = true;
            IsShown = true;
            IsUpdated = true;
        }

        /// <summary>The alpha that EaseAlphaTo moves (the colour's for sprites and texts).</summary>
        internal virtual float Alpha { get; set; }

        public virtual void OnStart() { }
        public virtual void OnUpdate() { }
        public virtual void OnDraw() { }
        public virtual void OnVanish(Actor2DReasonForVanished reason) { }

        public void BeVanished()
        {
            IsAlive = false;
        }

        public void AddMover(Actor2DMover mover, int delay, int frames, Action<Actor2D> onEnd = null)
        {
            mover.Delay = delay;
            mover.Frames = frames;
            mover.Done = 0;
            mover.Callback = onEnd;
            Movers.Add(mover);
        }

        internal void Update()
        {
            OnUpdate();
            foreach (Actor2DMover m in Movers.ToArray())
            {
                if (m.Step(this))
                {
                    Movers.Remove(m);
                    if (m.Callback != null)
                    {
                        m.Callback(this);
                    }
                }
            }
            Time++;
        }

        public void DrawRectangle(Vector2D position, Vector2D centerOffset, CenterPosition center, float angle, Vector2D scale,
            RectF src, Texture texture, Color color, AlphaBlend blend, int priority)
        {
            Core.Draw(Scene, Position + position, new Vector2D(src.Width * scale.X, src.Height * scale.Y), center, texture, null, color, priority);
        }

        internal virtual void Draw() { }
    }

    public class Actor2DSprite : Actor2D
    {
        public Texture Texture;
        public Color Color = Color.White;
        public RectF Src;
        public Vector2D Scale = new Vector2D(1, 1);
        public float Angle;
        public CenterPosition CenterPosition = CenterPosition.Center;
        public Vector2D CenterOffset;
        public AlphaBlend AlphaBlend { get; set; }

        internal override float Alpha
        {
            get { return Color.A; }
            set { Color.A = value; }
        }

        /// <summary>An outlined box labelled with the texture's file name: its Src's size (64x64 without one).</summary>
        internal override void Draw()
        {
            if (Texture == null)
            {
                return;
            }
            float w = Src.Width > 0 ? Src.Width : 64, h = Src.Height > 0 ? Src.Height : 64;
            Core.Draw(Scene, Position - CenterOffset, new Vector2D(w * Scale.X, h * Scale.Y), CenterPosition, Texture, null, Color, DrawingPriority);
        }
    }

    public class Actor2DText : Actor2D
    {
        public string Text = "";
        public Font Font;
        public float FontSize;
        public Color Color = Color.White;
        public CenterPosition CenterPosition = CenterPosition.LeftTop;

        internal override float Alpha
        {
            get { return Color.A; }
            set { Color.A = value; }
        }

        internal override void Draw()
        {
            Core.Draw(Scene, Position, new Vector2D(), CenterPosition, null, Text, Color, DrawingPriority);
        }
    }

    public class Scene2D
    {
        public RectF VirtualScreen { get; set; }
        public int Priority { get; set; }
        public bool IsShown { get; set; }
        public bool IsUpdated { get; set; }
        public bool IsAlive { get; private set; }
        public EffectManager EffectManager { get; private set; }
        internal readonly List<Actor2D> Actors = new List<Actor2D>();

        public Scene2D(bool useCamera)
        {
            IsShown = true;
            IsUpdated = true;
            IsAlive = true;
            EffectManager = new EffectManager();
        }

        public IEnumerable<Actor2D> AllActors
        {
            get { return Actors.ToArray(); }
        }

        public void AddActor(Actor2D actor)
        {
            actor.Scene = this;
            Actors.Add(actor);
            actor.OnStart();
        }

        public void BeVanished()
        {
            IsAlive = false;
        }

        public virtual void OnStart() { }
        public virtual void OnUpdating() { }
        public virtual void OnUpdated() { }
        public virtual void OnDraw() { }
        public virtual void OnVanish() { }

        protected virtual bool ChangeDrawValues(ref Vector2D position, ref int DrawingPriority, Vector2D size)
        {
            return true;
        }

        internal bool ToScreen(ref Vector2D position, ref int drawingPriority, Vector2D size)
        {
            return ChangeDrawValues(ref position, ref drawingPriority, size);
        }

        public void DrawRectangle(Vector2D position, Vector2D centerOffset, CenterPosition center, float angle, Vector2D scale,
            RectF src, Texture texture, Color color, AlphaBlend blend, int priority)
        {
            Core.Draw(this, position, new Vector2D(src.Width * scale.X, src.Height * scale.Y), center, texture, null, color, priority);
        }

        internal void Update()
        {
            OnUpdating();
            foreach (Actor2D a in Actors.ToArray())
            {
                if (a.IsAlive && a.IsUpdated)
                {
                    a.Update();
                }
            }
            OnUpdated();
        }

        /// <summary>End of the frame: the vanished actors go.</summary>
        internal void Sweep(bool all)
        {
            foreach (Actor2D a in Actors.ToArray())
            {
                if (all || !a.IsAlive)
                {
                    Actors.Remove(a);
                    a.OnVanish(all ? Actor2DReasonForVanished.SceneVanished : Actor2DReasonForVanished.BeVanished);
                }
            }
        }
    }
}
