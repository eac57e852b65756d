/*
 * A modal yes/no prompt scene. The constructor sets the scene's priority and screen size and adds
 * one QuestionActor, which creates the question text and the Yes and No sprites in the same scene.
 * Left or right toggles Flag (true means Yes, and it starts false, so No is selected first).
 * Confirming starts a 30-frame blink, and when the timer reaches zero the parent receives the ID
 * and choice through GetQuestionResult, then the actor and the scene both vanish. OnVanish removes
 * the three child actors.
 */
using System;

namespace FENNOVEL {
    class QuestionScene : Scene2DPlus {
        Scene2DPlus parentScene;
        public QuestionScene(string Question, int ID, Scene2DPlus Parent) {
            Priority = (int)Common.ScenePriority.YesNo;
            VirtualScreen = new umw.RectF(0.0f, 0.0f, Common.GameResolution.X, Common.GameResolution.Y);
            parentScene = Parent;
            QuestionActor Qact = new QuestionActor(Question, ID,Parent);
            AddActor(Qact);

        }
        class QuestionActor : umw.Actor2D {
            int QuestionID;
            string text;
            umw.Actor2DText QuestionText;
            float AngleAmp;
            umw.Actor2DSprite Yes, No;
            /// <summary>
            /// True selects Yes and false selects No. This is the value reported to the parent.
            /// </summary>
            bool Flag;
            Scene2DPlus ParentScene;
            bool VanishFlag;
            /// <summary>
            /// Counts down once per frame after confirmation, giving the blink its length before
            /// the result is delivered.
            /// </summary>
            int VanishTimer = 30;
            public QuestionActor(string text, int ID, Scene2DPlus Parent) {
                ParentScene = Parent;
                QuestionID = ID;
                this.text = text;
            }
            public override void OnStart() {
                QuestionText = new umw.Actor2DText();
                QuestionText.Position = new umw.Vector2D(320, 160);
                QuestionText.Text = text;
                QuestionText.Font = Common.UzuraFont;
                QuestionText.DrawingPriority = (int)Common.DrawingPriority.YesNo;
                Scene.AddActor(QuestionText);
                Yes = new umw.Actor2DSprite();
                Yes.Texture = umw.GraphicsManager.CreateTexture("gfx/YesNo/Yes.dds");
                Yes.Position = new umw.Vector2D(180, 300);
                Yes.DrawingPriority = (int)Common.DrawingPriority.YesNo;
                Scene.AddActor(Yes);
                No = new umw.Actor2DSprite();
                No.Texture = umw.GraphicsManager.CreateTexture("gfx/YesNo/No.dds");
                No.Position = new umw.Vector2D(460, 300);
                No.DrawingPriority = (int)Common.DrawingPriority.YesNo;
                Scene.AddActor(No);
                AngleAmp = 2;
            }
            public override void OnUpdate() {
                // With no parent there is no one to report to, so only this actor vanishes.
                if (ParentScene == null) {
                    this.BeVanished();
                    return;
                }
                if (VanishFlag) {
                    VanishTimer--;
                    if (VanishTimer == 0) {
                        ParentScene.GetQuestionResult(QuestionID, Flag);
                        this.BeVanished();
                        Scene.BeVanished();
                    } else {
                        bool f = true;
                        // The selected sprite blinks in 5-frame steps. Timer values 29 to 25 give
                        // 5, an odd number, so it shows; 24 to 20 give 4, so it hides.
                        if (VanishTimer / 5 % 2 == 0) f = false;
                        if (Flag) Yes.IsShown = f;
                        else No.IsShown = f;
                    }
                    return;
                }
                // With only two choices, left and right both toggle. Resetting AngleAmp to 2
                // restarts the wobble on the newly selected sprite.
                if (IO.GetArrowLeft() == umw.KeyState.CLICKED || IO.GetArrowRight() == umw.KeyState.CLICKED) {
                    Flag = !Flag;
                    umw.SoundManager.CreateStaticSound("se/ui/cursor.wav", 10, Option.MaxSEVolume).Play(false);
                    AngleAmp = 2;
                }
                if(IO.GetJumpKeyState() == umw.KeyState.CLICKED) {
                    umw.SoundManager.CreateStaticSound("se/ui/kettei.wav", 10, Option.MaxSEVolume).Play(false);
                    VanishFlag = true;
                }
                if (Flag) {
                    Yes.Color = umw.Color.White;
                    Yes.Scale = new umw.Vector2D(1, 1);
                    // The angle follows cos(Time/30·π), which repeats every 60 frames. The
                    // amplitude shrinks by 0.02 per frame from 2, so the wobble dies out after
                    // about 100 frames.
                    Yes.Angle = AngleAmp * (float)Math.Cos((Time / 30.0f) * Math.PI);
                    No.Color = umw.Color.Gray;
                    No.Scale = new umw.Vector2D(0.8f, 0.8f);
                    No.Angle = 0.0f;
                } else {
                    No.Color = umw.Color.White;
                    No.Scale = new umw.Vector2D(1, 1);
                    No.Angle = AngleAmp * (float)Math.Cos((Time / 30.0f) * Math.PI);
                    Yes.Color = umw.Color.Gray;
                    Yes.Scale = new umw.Vector2D(0.8f, 0.8f);
                    Yes.Angle = 0.0f;
                }
                // Below 0.01 the amplitude is snapped to 0, so float drift cannot push it
                // negative.
                if (AngleAmp < 0.01f) {
                    AngleAmp = 0.0f;
                } else {
                    AngleAmp -= 0.02f;
                }
            }
            public override void OnVanish(umw.Actor2DReasonForVanished reason) {
                QuestionText.BeVanished();
                Yes.BeVanished();
                No.BeVanished();
            }
            public override void OnDraw() {
                // A full 640x480 half-transparent black rectangle dims everything behind the
                // prompt.
                DrawRectangle(new umw.Vector2D(0, 0), new umw.Vector2D(), umw.CenterPosition.LeftTop, 0.0f, new umw.Vector2D(1, 1), new umw.RectF(0, 0, 640, 480), null, new umw.Color(0, 0, 0, 0.5f), umw.AlphaBlend.Trans, 17);
                base.OnDraw();
            }
        }
    }
}
