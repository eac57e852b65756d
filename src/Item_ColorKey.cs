/*
 * A colored key that floats and sways in a room until the player touches it. Its collected state
 * lives in the stage parameters' ColorKey array, indexed by the key color, so EnterRoom can hide a
 * key taken earlier. On pickup, GetKey sets that entry, plays an effect and a sound, and adds a
 * UI_ColorKeys actor to the stage UI scene. That actor is given the key's screen position and a
 * slot position for its color.
 */
using System;
using Collision2D;
using umw;


namespace FENNOVEL
{
    class Item_ColorKey : BaseActor2D
    {
        GimmickParams.KeysColor KeyColor;
        EffectActor GetEffect;
        bool IsCollected;
        StaticSound SE;

        public Item_ColorKey(Vector2D Pos, GimmickParams.KeysColor col)
        {
            InitPosition = Pos;
            Position = Pos;
            KeyColor = col;
            ActorName = "Item_ColorKey";
            IsCollected = false;
            DrawingPriority = (int)Common.DrawingPriority.Item;
        }
        public override void OnStart()
        {
            Texture = GraphicsManager.CreateTexture("gfx/item/Keys.dds");

            string EffectPath = "";
            // Each color picks its own effect and a 32x32 frame of the shared texture. The frame
            // order differs from the case order: R uses 0, Y 1, B 2 and G 3.
            switch(KeyColor)
            {
                case GimmickParams.KeysColor.R:
                    EffectPath = "effect/GetKeyR.efk";
                    Src = Common.CutTexture(0, 0, 32, 32);
                    break;
                case GimmickParams.KeysColor.G:
                    EffectPath = "effect/GetKeyG.efk";
                    Src = Common.CutTexture(3, 0, 32, 32);
                    break;
                case GimmickParams.KeysColor.B:
                    EffectPath = "effect/GetKeyB.efk";
                    Src = Common.CutTexture(2, 0, 32, 32);
                    break;
                case GimmickParams.KeysColor.Y:
                    EffectPath = "effect/GetKeyY.efk";
                    Src = Common.CutTexture(1, 0, 32, 32);
                    break;
            }
            GetEffect = new EffectActor(EffectPath);
            Scene.AddActor(GetEffect);
            SE = SoundManager.CreateStaticSound("se/item/ColorKey/GetColorkey.wav", 2, Option.MaxSEVolume, false);
        }

        public override void EnterRoom()
        {
            if ((Scene as EntityStageScene).GetStageparams().ColorKey[(int)KeyColor])
            {
                IsCollected = true;
            }
            else
            {
                // An uncollected key goes back to its start point on every entry.
                Position = InitPosition;
                IsCollected = false;
            }
        }
        public override void ExitRoom()
        {
            base.ExitRoom();
        }

        public override void OnUpdate()
        {
            if(IsCollected)
            {
                IsShown = false;
                return;
            }
            else
            {
                IsShown = true;
            }
            // Pickup is tested before the move below, so it uses the position from the previous
            // update. After a hit, the key still moves during this update and is hidden on the
            // next.
            if ((Position - (Scene as EntityStageScene).player.Position).Length() < 32)
            {
                IsCollected = true;
                GetKey();
            }

            Vector2D Move;
            Move.X = InitPosition.X + 3 * (float)(Math.Cos((Time % 77) / 77f * 2 * Math.PI));
            Move.Y = InitPosition.Y + 3 * (float)(Math.Sin((Time % 133) / 133f * 2 * Math.PI));
            // Tilt swings between -60 and 0 over 180 time units, since the cosine term ranges from
            // -30 to 30.
            Angle = 30 * (float)Math.Cos((Time % 180) / 180f * 2 * Math.PI) - 30;
            Position = Move;
        }

        public void GetKey()
        {
            (Scene as EntityStageScene).GetStageparams().ColorKey[(int)KeyColor] = true;
            GetEffect.Play(Position);
            SE = SoundManager.CreateStaticSound("se/item/ColorKey/GetColorkey.wav", 1, Option.MaxSEVolume, false);
            SE.Play();

            // Turns the world position into a screen position with the camera at screen center.
            // The two steps on X reduce to Position.X minus camera X plus half the width, so a key
            // 100 pixels right of the camera lands 100 pixels right of center; Y works the same
            // way.
            Vector2D CameraPos = (Scene as EntityStageScene).GetCamera().Position - Position;

            CameraPos.X += Common.GameResolution.X * 0.5f;
            CameraPos.X = Common.GameResolution.X - CameraPos.X;
            CameraPos.Y = Common.GameResolution.Y * 0.5f - CameraPos.Y;

            // Target x is 266 plus 36 per color value, so value 0 maps to 266 and value 3 to 374,
            // all at y 455.
            UI_ColorKeys actor = new UI_ColorKeys(CameraPos, new Vector2D(320 + 36 * (int)(KeyColor) - 2 * 36 + 18, 455), (Scene as EntityStageScene).ParentStageManager, KeyColor);
            (Scene as EntityStageScene).ParentStageManager.GetStageUIScene().AddActor(actor);
        }
    }
}
