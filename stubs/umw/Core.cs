// Stand-in for the maker's engine "umw" (absent from this repository): the window and the frame loop.
// Not a renderer: the window shows what the game computed, no more — each shown text actor's text, and
// each shown sprite as an outlined box labelled with its texture's file name, placed through its scene's
// ChangeDrawValues and scaled from the scene's VirtualScreen to the window.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace umw
{
    public static class Core
    {
        static Form Window;
        static readonly List<Scene2D> Scenes = new List<Scene2D>();
        static readonly List<DrawItem> Frame = new List<DrawItem>();
        static readonly Stopwatch Clock = Stopwatch.StartNew();
        static readonly System.Drawing.Font LabelFont = new System.Drawing.Font(FontFamily.GenericSansSerif, 7);
        static readonly System.Drawing.Font TextFont = new System.Drawing.Font(FontFamily.GenericSansSerif, 13);
        static Bitmap Screen;
        static bool Exiting;
        static double NextFrame;

        public static int TargetFPS { get; set; }
        /// <summary>Frames run since the start.</summary>
        public static long FrameCount { get; private set; }
        /// <summary>For tests: called at the end of each frame; while it is set, the frame rate is not held.</summary>
        public static Action AfterFrame;

        class DrawItem
        {
            public Vector2D Position, Size;
            public CenterPosition Center;
            public Texture Texture;
            public string Text;
            public Color Color;
            public int Priority;
        }

        class GameWindow : Form
        {
            public GameWindow()
            {
                DoubleBuffered = true;
                BackColor = System.Drawing.Color.Black;
                FormBorderStyle = FormBorderStyle.FixedSingle;
                MaximizeBox = false;
            }

            static KeyCode? Map(Keys k)
            {
                switch (k)
                {
                    case Keys.Z: return KeyCode.KEY_Z;
                    case Keys.X: return KeyCode.KEY_X;
                    case Keys.C: return KeyCode.KEY_C;
                    case Keys.A: return KeyCode.KEY_A;
                    case Keys.Up: return KeyCode.KEY_UP;
                    case Keys.Down: return KeyCode.KEY_DOWN;
                    case Keys.Left: return KeyCode.KEY_LEFT;
                    case Keys.Right: return KeyCode.KEY_RIGHT;
                    case Keys.F7: return KeyCode.F7;
                    case Keys.NumPad1: return KeyCode.NumPad1;
                    case Keys.Space: return KeyCode.KeySpace;
                }
                return null;
            }

            protected override bool IsInputKey(Keys keyData)
            {
                return true;
            }

            protected override void OnKeyDown(KeyEventArgs e)
            {
                KeyCode? k = Map(e.KeyCode);
                if (k.HasValue) Keyborad.SetKey(k.Value, true);
            }

            protected override void OnKeyUp(KeyEventArgs e)
            {
                KeyCode? k = Map(e.KeyCode);
                if (k.HasValue) Keyborad.SetKey(k.Value, false);
            }

            protected override void OnPaint(PaintEventArgs e)
            {
                if (Screen != null) e.Graphics.DrawImageUnscaled(Screen, 0, 0);
            }
        }

        public static bool Initialize(string title, Point2D size, bool fullScreen)
        {
            Window = new GameWindow { Text = title, ClientSize = new Size(size.X, size.Y) };
            Window.FormClosed += (s, e) => Exiting = true;
            Window.Show();
            Exiting = false;
            return true;
        }

        public static void AddScene(Scene2D scene)
        {
            Scenes.Add(scene);
            scene.OnStart();
        }

        public static IEnumerable<Scene2D> AllScenes
        {
            get { return Scenes.ToArray(); }
        }

        public static bool DoEvent()
        {
            Application.DoEvents();
            Keyborad.NextFrame();
            return !Exiting;
        }

        public static void Exit()
        {
            Exiting = true;
        }

        public static void Update()
        {
            foreach (Scene2D s in Scenes.OrderBy(s => s.Priority).ToArray())
            {
                if (s.IsAlive && s.IsUpdated)
                {
                    s.Update();
                }
            }
            foreach (Scene2D s in Scenes.ToArray())
            {
                s.Sweep(!s.IsAlive);
                if (!s.IsAlive)
                {
                    Scenes.Remove(s);
                    s.OnVanish();
                }
            }
            Render();
            FrameCount++;
            if (AfterFrame != null)
            {
                AfterFrame();
                return;
            }
            if (TargetFPS > 0)
            {
                NextFrame = System.Math.Max(NextFrame + 1000.0 / TargetFPS, Clock.Elapsed.TotalMilliseconds - 100);
                int wait = (int)(NextFrame - Clock.Elapsed.TotalMilliseconds);
                if (wait > 0) System.Threading.Thread.Sleep(wait);
            }
        }

        public static void FinalizeCore()
        {
            foreach (Scene2D s in Scenes.ToArray())
            {
                s.BeVanished();
                s.Sweep(true);
                s.OnVanish();
            }
            Scenes.Clear();
            if (Window != null)
            {
                Window.Dispose();
                Window = null;
            }
        }

        internal static void Draw(Scene2D scene, Vector2D position, Vector2D size, CenterPosition center, Texture texture, string text, Color color, int priority)
        {
            if (scene == null || !scene.ToScreen(ref position, ref priority, size))
            {
                return;
            }
            Frame.Add(new DrawItem { Position = position, Size = size, Center = center, Texture = texture, Text = text, Color = color, Priority = priority });
        }

        static void Render()
        {
            if (Window == null || Window.IsDisposed)
            {
                return;
            }
            Size client = Window.ClientSize;
            if (Screen == null || Screen.Size != client)
            {
                Screen = new Bitmap(System.Math.Max(1, client.Width), System.Math.Max(1, client.Height));
            }
            using (Graphics g = Graphics.FromImage(Screen))
            {
                g.Clear(System.Drawing.Color.Black);
                foreach (Scene2D s in Scenes.Where(s => s.IsAlive && s.IsShown).OrderBy(s => s.Priority).ToArray())
                {
                    Frame.Clear();
                    s.OnDraw();
                    foreach (Actor2D a in s.Actors.ToArray())
                    {
                        if (a.IsAlive && a.IsShown)
                        {
                            a.Draw();
                            a.OnDraw();
                        }
                    }
                    RectF v = s.VirtualScreen;
                    float sx = v.Width > 0 ? client.Width / v.Width : 1, sy = v.Height > 0 ? client.Height / v.Height : 1;
                    foreach (DrawItem d in Frame.OrderBy(d => d.Priority).ToArray())
                    {
                        Paint(g, d, sx, sy, v);
                    }
                }
                Frame.Clear();
            }
            Window.Invalidate();
        }

        static System.Drawing.Color ToColor(Color c, float alpha)
        {
            Func<float, int> b = f => System.Math.Max(0, System.Math.Min(255, (int)(f * 255)));
            return System.Drawing.Color.FromArgb(b(c.A * alpha), b(c.R), b(c.G), b(c.B));
        }

        static void Paint(Graphics g, DrawItem d, float sx, float sy, RectF v)
        {
            float x = (d.Position.X - v.X) * sx, y = (d.Position.Y - v.Y) * sy;
            if (d.Text != null)
            {
                using (Brush br = new SolidBrush(ToColor(d.Color, 1)))
                {
                    SizeF m = g.MeasureString(d.Text, TextFont);
                    PointF p = Anchor(x, y, m.Width, m.Height, d.Center);
                    g.DrawString(d.Text, TextFont, br, p);
                }
                return;
            }
            float w = d.Size.X * sx, h = d.Size.Y * sy;
            PointF at = Anchor(x, y, w, h, d.Center);
            if (d.Texture == null)
            {
                using (Brush br = new SolidBrush(ToColor(d.Color, 1)))
                {
                    g.FillRectangle(br, at.X, at.Y, w, h);
                }
                return;
            }
            using (Pen pen = new Pen(ToColor(d.Color, 1)))
            using (Brush br = new SolidBrush(ToColor(d.Color, 0.8f)))
            {
                g.DrawRectangle(pen, at.X, at.Y, w, h);
                g.DrawString(System.IO.Path.GetFileName(d.Texture.FileName), LabelFont, br, System.Math.Max(0, at.X) + 1, System.Math.Max(0, at.Y) + 1);
            }
        }

        static PointF Anchor(float x, float y, float w, float h, CenterPosition c)
        {
            switch (c)
            {
                case CenterPosition.Center: return new PointF(x - w / 2, y - h / 2);
                case CenterPosition.LeftCenter: return new PointF(x, y - h / 2);
                case CenterPosition.BottomRight: return new PointF(x - w, y - h);
            }
            return new PointF(x, y);
        }
    }
}
