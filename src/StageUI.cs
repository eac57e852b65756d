/*
 * A HUD scene drawn over the stage. It shows a frame, three hearts, a character face, rotating
 * gears, goal-key icons, colour-key icons and a blinking camera arrow. OnStart builds the sprites.
 * OnUpdated reads HP, camera velocity, camera mode and collected key items from the
 * StageManagerScene given to the constructor, then restyles the sprites each frame. HP drives the
 * heart colours, the heart gear's speed and the face frame, while camera velocity drives the two
 * movement gears. When CheckPlayerCross finds the player near the heart panel, that panel is drawn
 * more transparent. ColorKeyExist adds one colour-key icon when it is called.
 */
using umw;

namespace FENNOVEL
{
    class StageUI : Scene2D
    {
        StageManagerScene SMS;
        int Time;
        Actor2DSprite[] PlayerHP;
        Actor2DSprite[] ColorKeys;
        Actor2DSprite[] KeyItem;
        Actor2DSprite CA;
        Actor2DSprite HeartBack;
        Actor2DSprite LanletixFace;
        Camera cam;
        UI_GEAR HeartGear, MoveGearHorizon,MoveGearVertical;
        /// <summary>
        /// Reduced alpha used for faded HUD parts and for the heart panel backing.
        /// </summary>
        private const float UIAlpha = 0.3f;
        public StageUI(StageManagerScene sms) : base(false)
        {
            this.SMS = sms;
            VirtualScreen = new RectF(0, 0, Common.GameResolution.X, Common.GameResolution.Y);
            Priority = (int)Common.ScenePriority.StageUI;
        }

        public override void OnStart()
        {
            Actor2DSprite UI = new Actor2DSprite();
            UI.Texture = GraphicsManager.CreateTexture("gfx/ui/frame.dds");
            UI.CenterPosition = CenterPosition.LeftTop;
            UI.DrawingPriority = 1;
            AddActor(UI);

            HeartGear = new UI_GEAR(new Vector2D(75, 50), 0, new Vector2D(0.6f, 0.6f),
                    GraphicsManager.CreateTexture("gfx/ui/WoodGear_50.dds"));
            AddActor(HeartGear);

            MoveGearHorizon = new UI_GEAR(new Vector2D(640, 0), 0, new Vector2D(0.4f, 0.4f),
                    GraphicsManager.CreateTexture("gfx/ui/Gear1p.dds"));
            MoveGearHorizon.SetSpeed(0);
            AddActor(MoveGearHorizon);

            MoveGearVertical = new UI_GEAR(new Vector2D(0, 480), 0, new Vector2D(0.4f, 0.4f),
                   GraphicsManager.CreateTexture("gfx/ui/Gear1p.dds"));
            MoveGearVertical.SetSpeed(0);
            AddActor(MoveGearVertical);

            // Three hearts spaced 40 pixels apart at x 35, 75 and 115.
            PlayerHP = new Actor2DSprite[3];
            PlayerHP[1] = new Actor2DSprite();
            PlayerHP[2] = new Actor2DSprite();
            PlayerHP[0] = new Actor2DSprite();

            PlayerHP[0].Position = new Vector2D(35, 110);
            PlayerHP[1].Position = new Vector2D(75, 110);
            PlayerHP[2].Position = new Vector2D(115, 110);

            for (int i = 0; i < PlayerHP.Length; i++)
            {
                PlayerHP[i].Texture = GraphicsManager.CreateTexture("gfx/ui/heart-a.dds");
                PlayerHP[i].DrawingPriority = (int)Common.DrawingPriority.UI_Front;
                AddActor(PlayerHP[i]);
            }
            Actor2DSprite HB = new Actor2DSprite();
            HB.Texture = GraphicsManager.CreateTexture("gfx/ui/UI_CharactorBack.dds");
            HB.Color = Color.Black;
            HB.Color.A = UIAlpha;
            HB.Scale = new Vector2D(0.9f, 0.25f);
            HB.Position = new Vector2D(73, 120);
            HB.DrawingPriority = (int)Common.DrawingPriority.UI_Middle;
            HeartBack = HB;
            AddActor(HB);

            ColorKeys = new Actor2DSprite[4];
            //初期化
            UCI = new UI_CollectionItem(SMS);
            if (SMS.TimeAttackMode == false)
            {
                AddActor(UCI);
            }
            else
            {
                UI_Time UT = new UI_Time(SMS);
                AddActor(UT);
            }
            KeyItem = new Actor2DSprite[3];
            for (int i = 0; i < 3; i++)
            {
                KeyItem[i] = new Actor2DSprite();
                KeyItem[i].Texture = GraphicsManager.CreateTexture("gfx/item/GoalKey.dds");
                // These starting positions only matter until OnUpdated lays out the collected
                // icons. Uncollected icons are hidden there.
                KeyItem[i].Position = new Vector2D(270 + 50 * i, 20);
                KeyItem[i].Angle = 30;
                KeyItem[i].Color = Color.Black;
                KeyItem[i].Color.A = 0.5f;
                KeyItem[i].DrawingPriority = (int)Common.DrawingPriority.UI_Front;
                AddActor(KeyItem[i]);
            }

            CA = new Actor2DSprite();
            CA.Texture = GraphicsManager.CreateTexture("gfx/ui/CameraArrow.dds");
            CA.DrawingPriority = (int)Common.DrawingPriority.UI_Front;
            CA.Position = new Vector2D(320, 240);
            CA.IsShown = false;
            AddActor(CA);

            LanletixFace = new Actor2DSprite();
            LanletixFace.Texture = GraphicsManager.CreateTexture("gfx/ui/LanletixFace.dds");
            LanletixFace.Src = Common.CutTexture(0, 0, 126, 105);
            LanletixFace.Position = new Vector2D(78, 51);
            LanletixFace.DrawingPriority = (int)Common.DrawingPriority.UI_Middle;
            AddActor(LanletixFace);
            
        }
        public UI_CollectionItem UCI;
        /// <summary>
        /// Adds a black 32x32 icon for one key colour, stored at the enum's integer index in the
        /// four-slot array. Index 0 uses column 0, 1 uses 3, 2 uses 2 and 3 uses 1. The x position
        /// works out to 266 + 36 * index, so the four slots sit at 266, 302, 338 and 374 and centre
        /// on 320.
        /// </summary>
        public void ColorKeyExist(GimmickParams.KeysColor col)
        {
            int ColorID = (int)col;
            ColorKeys[ColorID] = new Actor2DSprite();
            ColorKeys[ColorID].Texture = GraphicsManager.CreateTexture("gfx/item/Keys.dds");
            ColorKeys[ColorID].DrawingPriority = (int)Common.DrawingPriority.UI_Front;
            switch (ColorID)
            {
                case 0: ColorKeys[ColorID].Src = Common.CutTexture(0, 0, 32, 32);
                    break;
                case 1: ColorKeys[ColorID].Src = Common.CutTexture(3, 0, 32, 32);
                    break;
                case 2: ColorKeys[ColorID].Src = Common.CutTexture(2, 0, 32, 32);
                    break;
                case 3: ColorKeys[ColorID].Src = Common.CutTexture(1, 0, 32, 32);
                    break;
                default:
                    break;
            }
            ColorKeys[ColorID].Position = new Vector2D(320 + 36 * ColorID - 36 * 4 / 2 + 36 / 2, 455);
            ColorKeys[ColorID].Color = Color.Black;
            AddActor(ColorKeys[ColorID]);
        }

        public override void OnUpdated()
        {
            Time++;
            cam = SMS.GetCurrentStageScene().GetCamera();
            // The HUD removes itself once its stage manager is gone or dead.
            if (SMS == null || ! SMS.IsAlive)
            {
                BeVanished();
                return;
            }
            if (SMS.GetCurrentStageScene().IsCameraMode)
            {
                // In camera mode the arrow blinks, visible for 30 frames and hidden for the next
                // 30.
                if (Time / 30 % 2 == 1)
                {
                    CA.IsShown = true;
                }
                else
                {
                    CA.IsShown = false;
                }
            }
            else
            {
                CA.IsShown = false;
            }

            for (int i = 0; i < PlayerHP.Length; i++)
            {
                // Heart i is lit while HP is greater than i, so HP 2 lights hearts 0 and 1. Lit
                // hearts are white at alpha 1, or 0.3 when the player is near. Empty hearts are
                // black at 0.5, or 0.15 when the player is near.
                if (SMS.GetCurrentScenePlayerData().GetHP() > i)
                {
                    if (!CheckPlayerCross())
                    {
                        PlayerHP[i].Color = Color.White;
                        PlayerHP[i].Color.A = 1;
                    }
                    else
                    {
                        PlayerHP[i].Color = Color.White;
                        PlayerHP[i].Color.A = UIAlpha;
                    }
                }
                else
                {
                    if (!CheckPlayerCross())
                    {
                        PlayerHP[i].Color = Color.Black;
                        PlayerHP[i].Color.A = 0.5f;
                    }
                    else
                    {
                        PlayerHP[i].Color = Color.Black;
                        PlayerHP[i].Color.A = 0.15f;
                    }
                }
            }

            int PlayerHPValue = SMS.GetCurrentScenePlayerData().GetHP();
            // Lower HP spins the heart gear faster: 0.1, 0.3, then 0.5 at one heart, and it stops
            // at zero. Other HP values leave the speed unchanged.
            if (PlayerHPValue == 3)
            {
                HeartGear.SetSpeed(0.1f);
            }
            if (PlayerHPValue == 2)
            {
                HeartGear.SetSpeed(0.3f);
            }
            if (PlayerHPValue == 1)
            {
                HeartGear.SetSpeed(0.5f);
            }
            if (PlayerHPValue == 0)
            {
                HeartGear.SetSpeed(0.0f);
            }

            if (PlayerHPValue > 0)
            {
                // The face column is 3 minus HP, capped at 2: HP 3 gives column 0, HP 2 gives 1
                // and HP 1 gives 2. HP 0 hides the face.
                int app = 3 - PlayerHPValue;
                if (app == 3)
                {
                    app = 2;
                }
                LanletixFace.Src = Common.CutTexture(app, 0, 126, 105);
                LanletixFace.IsShown = true;
            }
            else
            {
                LanletixFace.IsShown = false;
            }

            Vector2D SPEED = cam.GetCameraVelocity();
            

            // A gear jumps to the camera speed when the camera moves faster in that direction.
            // Otherwise it decays by 4% per frame, for example 5, then 4.8, then 4.608. A gear
            // spinning the opposite way is replaced at once, because it compares as slower.
            if (SPEED.X>0)
            {
                if (MoveGearHorizon.GetSpeed() < SPEED.X)
                {
                    MoveGearHorizon.SetSpeed(SPEED.X);
                }
                else
                {
                    MoveGearHorizon.SetSpeed(MoveGearHorizon.GetSpeed() * 0.96f);

                }

            }
            else if (SPEED.X < 0)
            {
                if (MoveGearHorizon.GetSpeed() > SPEED.X)
                {
                    MoveGearHorizon.SetSpeed(SPEED.X);
                }
                else
                {
                    MoveGearHorizon.SetSpeed(MoveGearHorizon.GetSpeed() * 0.96f);

                }
            }
            else
            {
                // With no camera motion on this axis, the gear only decays toward zero.
                MoveGearHorizon.SetSpeed(MoveGearHorizon.GetSpeed()*0.96f);

            }

            if (SPEED.Y > 0)
            {
                if (MoveGearVertical.GetSpeed() < SPEED.Y)
                {
                    MoveGearVertical.SetSpeed(SPEED.Y);
                }
                else
                {
                    MoveGearVertical.SetSpeed(MoveGearVertical.GetSpeed() * 0.96f);

                }

            }
            else if (SPEED.Y < 0)
            {
                if (MoveGearVertical.GetSpeed() > SPEED.Y)
                {
                    MoveGearVertical.SetSpeed(SPEED.Y);
                }
                else
                {
                    MoveGearVertical.SetSpeed(MoveGearVertical.GetSpeed() * 0.96f);

                }
            }
            else
            {
                MoveGearVertical.SetSpeed(MoveGearVertical.GetSpeed() * 0.96f);

            }

            int ComeItemCount = 0;
            // Collected goal keys are counted. Their icons are then centred at x 320, 50 pixels
            // apart on y 30: one icon sits at 320, and three sit at 270, 320 and 370.
            foreach (bool state in SMS.GetCurrentStageParams().KeyItems)
            {
                if (state)
                {
                    ComeItemCount++;
                }
            }
            if (ComeItemCount == 1)
            {
                KeyItem[0].Position = new Vector2D(320, 30);
            }
            if (ComeItemCount == 2)
            {
                KeyItem[0].Position = new Vector2D(320 - 25, 30);
                KeyItem[1].Position = new Vector2D(320 + 25, 30);
            }
            if (ComeItemCount == 3)
            {
                KeyItem[0].Position = new Vector2D(320 - 50, 30);
                KeyItem[1].Position = new Vector2D(320, 30);
                KeyItem[2].Position = new Vector2D(320 + 50, 30);
            }

            // The first ComeItemCount icons are shown in white and the rest are hidden.
            for (int Iter = 0; Iter < 3; Iter++)
            {
                if (Iter < ComeItemCount)
                {
                    KeyItem[Iter].Color = Color.White;
                    KeyItem[Iter].IsShown = true;
                }
                else
                {
                    KeyItem[Iter].Color = Color.Black;
                    KeyItem[Iter].IsShown = false;
                }
            }
            // When the player is near the panel, the face, heart gear and backing are faded. The
            // backing drops to 0.09 because its normal alpha is already 0.3.
            if (CheckPlayerCross())
            {
                LanletixFace.Color.A = UIAlpha;
                HeartGear.SetAlpha(UIAlpha);
                HeartBack.Color.A = 0.09f;
            }
            else
            {
                HeartBack.Color.A = UIAlpha;
                LanletixFace.Color.A = 1;
                HeartGear.SetAlpha(1);
            }
            
           

        }
        /// <summary>
        /// Converts the player's world position into HUD coordinates. The algebra reduces to player
        /// minus camera, plus half the screen width in X and 0.45 of the screen height in Y. A
        /// player standing at the camera position therefore maps to (W/2, 0.45H). The method
        /// returns true when that point lies within 150 pixels of (77,56), near the face and heart
        /// panel.
        /// </summary>
        public bool CheckPlayerCross()
        {
            Vector2D diff = SMS.GetCurrentStageScene().GetCamera().Position - SMS.GetCurrentStageScene().player.Position;
            diff.X += Common.GameResolution.X * 0.5f;
            diff.X = Common.GameResolution.X - diff.X;
            diff.Y = Common.GameResolution.Y * 0.45f - diff.Y;
            Vector2D cent = new Vector2D(77, 56);
            if ((diff - cent).Length() < 150f)
            {
                return true;
            }
            return false;
        }
    }
}
