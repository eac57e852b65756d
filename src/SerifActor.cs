/*
 * Shows a scripted conversation. ConversationScene reads a comma-separated script into pages and
 * shows the first page at once, then shows each further page on key input. SerifActor runs the
 * command lines in a page (shake, sound effect, music, background) and shows the other lines as
 * text. BackgroundChanger cross-fades between background textures, and the scene shake offsets
 * every draw position. SetEndAction must be called before the player presses jump past the last
 * page, because that press calls the end action.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.VisualBasic.FileIO;
using umw;

namespace FENNOVEL
{
    class ConversationScene : Scene2D
    {
        Action EndAct;
        readonly string ConversationFilePath;
        SerifActor Serihu;
        public List<string>[] ConvStringList;
        int index;
        Random rnd;
        SerifBackground Serifback;
        int ShockTimer;
        Vector2D ShockOffset;
        public BackgroundChanger Back;
        /// <summary>
        /// A given texture fades in over 30 updates; with no texture, the background starts hidden.
        /// Any playing BGM is cleared when the scene is built.
        /// </summary>
        public ConversationScene(string conversationFilePath, Texture texture = null)
            : base(false)
        {
            ConversationFilePath = conversationFilePath;

            Back = new BackgroundChanger();
            Back.CenterPosition = CenterPosition.LeftTop;
            AddActor(Back);
            if (texture == null)
                Back.IsShown = false;
            else
                Back.SetNextTexture(texture, 30);

            Serifback = new SerifBackground();
            Serifback.CenterPosition = CenterPosition.LeftTop;
            Serifback.Position = new Vector2D(30f, 345f);
            AddActor(Serifback);

            Serihu = new SerifActor(this);
            Serihu.Font = Common.UzuraFont;
            Serihu.CenterPosition = CenterPosition.LeftTop;
            Serihu.Position = new Vector2D(5, 350);
            Serihu.DrawingPriority = 10;

            AddActor(Serihu);
            rnd = new Random();

            this.VirtualScreen = new RectF(0, 0, Common.GameResolution.X, Common.GameResolution.Y);

            Common.BGM.Clear();
        }

        public void SetEndAction(Action end)
        {
            EndAct = end;
        }

        public override void OnStart()
        {
            List<string> t = new List<string>();
            List<List<string>> tt = new List<List<string>>(); 

            // Lines starting with # are skipped, and quoted fields may contain commas and line
            // breaks, which is why each field is split on '\n' below. A malformed record is logged
            // and skipped.
            using (TextFieldParser parser = new TextFieldParser(FileManager.OpenRead(ConversationFilePath), System.Text.Encoding.Default))
            {
                parser.TextFieldType = FieldType.Delimited;
                parser.CommentTokens = new[] { "#" };
                parser.Delimiters = new[] { "," };
                parser.HasFieldsEnclosedInQuotes = true;
                parser.TrimWhiteSpace = true;
                while (!parser.EndOfData)
                {
                    try
                    {
                        var line = parser.ReadFields();
                        string[] line2 = default(string[]);
                        foreach (var i in line)
                        {
                            if (i != "")
                            {
                                try
                                {
                                    line2 = i.Split('\n');
                                    foreach (string ii in line2)
                                    {
                                        switch(ii)
                                        {
                                            case "br":
                                                // tt stores a reference to the current list, so
                                                // lines after a "br" in the same record are still
                                                // added to that page. A record with no "br" adds no
                                                // page, because t is replaced after every record.
                                                tt.Add(t);
                                                break;
                                            default:
                                                t.Add(ii);
                                                break;
                                        }

                                    }
                                    int.Parse(line2[0]);
                                }
                                catch
                                {

                                }
                            }
                        }
                        
                        t = new List<string>();

                    }
                    catch (MalformedLineException ex)
                    {
                        Console.WriteLine(ex.Message);

                    }
                }
            }

            ConvStringList = new List<string>[tt.Count];
            ConvStringList = tt.ToArray();
        }

        public override void OnUpdated()
        {
            // While pages remain, a page is shown on a jump click, while attack reports PRESSED,
            // or on the very first update (index 0). After the last page, a jump click runs the
            // end action and stops this scene updating.
            bool N = false;
            if (index < ConvStringList.Length)
            {
                if (IO.GetJumpKeyState() == KeyState.CLICKED || IO.GetAttackKeyState() == KeyState.PRESSED || index == 0)
                {
                    N = true;
                }
            }
            else if (IO.GetJumpKeyState() == KeyState.CLICKED)
            {
                this.EndAct();
                IsUpdated = false;
                return;
            }
            // While F7 reports PRESSED, the text box and its background are hidden and the page
            // does not advance.
            if (Keyborad.GetState(KeyCode.F7) == KeyState.PRESSED)
            {
                Serihu.IsShown = false;
                Serifback.IsShown = false;
                N = false;
            }
            else
            {
                Serifback.IsShown = true;
                Serihu.IsShown = true;
            }

            if (N)
            {
                string[] l = new string[ConvStringList[index].Count];
                l = ConvStringList[index].ToArray();
                Serihu.SetText(l);

                index++;
            }

            if (ShockTimer > 0)
            {
                // rnd.Next(20) - 10 gives -10 to 9 on each axis, so the shake jumps within a
                // 20-unit square around the rest position.
                ShockOffset = new Vector2D(rnd.Next(20) - 10, rnd.Next(20) - 10);
                ShockTimer--;
            }
            else
            {
                ShockOffset = new Vector2D();
            }
        }

        /// <summary>
        /// Adding the shake offset here moves every actor drawn in this scene, not only the text.
        /// </summary>
        protected override bool ChangeDrawValues(ref Vector2D position, ref int DrawingPriority, Vector2D size)
        {
            position = position + ShockOffset;
            return base.ChangeDrawValues(ref position, ref DrawingPriority, size);
        }

        public void Shock(int ShockTime)
        {
            ShockTimer = ShockTime;
        }

        public override void OnVanish()
        {
            Back.BeVanished();
            Serifback.BeVanished();
        }
    }

    /// <summary>
    /// Cross-fades from its own texture to a second sprite that it adds to the scene in OnStart.
    /// When the fade ends, it adopts that sprite's texture and hides the sprite again.
    /// </summary>
    class BackgroundChanger : Actor2DSprite
    {
        int MaxChangeTime;
        int ChangeTimer;
        Actor2DSprite NextTextureActor;
        public BackgroundChanger()
        {

        }

        public override void OnStart()
        {
            base.OnStart();
            CenterPosition = CenterPosition.LeftTop;
            NextTextureActor = new Actor2DSprite();
            NextTextureActor.IsShown = false;
            NextTextureActor.CenterPosition = CenterPosition.LeftTop;
            Scene.AddActor(NextTextureActor);
            IsShown = true;
        }

        public override void OnUpdate()
        {
            // A ChangeTimer of -1 means idle. For example, with a ChangeTime of 30, the first
            // update gives 29/30: the current texture at alpha about 0.97 and the incoming one at
            // about 0.03. When the timer reaches 0, the swap happens.
            if (ChangeTimer > -1)
            {
                ChangeTimer--;
                var Ratio = (float)ChangeTimer / MaxChangeTime;

                if (ChangeTimer != 0)
                {
                    // With no current texture this actor is hidden, so only the incoming texture
                    // shows as it fades in.
                    if (Texture == null)
                    {
                        IsShown = false;
                    }
                    Color.A = Ratio;
                    NextTextureActor.Color.A = 1 - Ratio;
                }
                else
                {
                    ChangeTimer = -1;
                    Texture = NextTextureActor.Texture;
                    Color.A = 1;
                    IsShown = true;
                    NextTextureActor.IsShown = false;
                }
            }
        }

        public void SetNextTexture(Texture NX, int ChangeTime)
        {
            NextTextureActor.Texture = NX;
            NextTextureActor.Color.A = 0;
            NextTextureActor.IsShown = true;
            ChangeTimer = ChangeTime;
            MaxChangeTime = ChangeTime;
        }

        public override void OnVanish(Actor2DReasonForVanished reason)
        {
            NextTextureActor.BeVanished();
        }
    }

    class SerifActor : Actor2DText
    {
        ConversationScene CS;
        public SerifActor(ConversationScene cs)
        {
            CS = cs;
        }

        public override void OnStart()
        {
            FontSize = 26;
        }

        /// <summary>
        /// Splits each line on spaces and uses the first word as a command; command lines are not
        /// displayed, so their arguments cannot contain spaces. Shock shakes the scene for 30
        /// updates, PlaySE plays a one-shot sound at the maximum SE volume, and PlayBGM parses its
        /// third and fourth words as floats. LoadTexture fades to the named texture, or to none
        /// when given "null". Every other line goes through substringAtCount(22) and is appended
        /// with no separator.
        /// </summary>
        public void SetText(string[] S)
        {
            string tt = "";
            int t = 0;
            foreach (var i in S)
            {

                var v = i.Split(' ');

                switch (v[0])
                {
                    case "Shock":
                        ((ConversationScene)Scene).Shock(30);
                        continue;
                    case "PlaySE":
                        SoundManager.CreateStaticSound(v[1], 1, Option.MaxSEVolume, false).Play(false);
                        continue;
                    case "PlayBGM":
                        Common.BGM.SetBGM(v[1], float.Parse( v[2]), float.Parse(v[3]), true);
                        continue;
                    case "LoadTexture":
                        if (v[1] == "null")
                        {
                            CS.Back.SetNextTexture(null, 30);
                            continue;
                        }
                        CS.Back.SetNextTexture(GraphicsManager.CreateTexture(v[1]), 30);
                        continue;
                    default:
                        break;
                }
                tt = tt + i.substringAtCount(22);
                t++;
            }

            Text = tt;
        }
    }
}
