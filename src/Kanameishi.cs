/*
 * Drives a falling stone gimmick that lands, shakes the scene, then rises and blinks out. Before
 * landing it runs its own floor check each update. The first update with OnFloor latches IsShaked,
 * stops the body, starts the scene shake and the thud sound, and from then on collision is no
 * longer checked. After a 120-update wait it pushes itself upward and counts VanishCounter down
 * from 350, blinking near the end. It vanishes when the counter reaches zero, when
 * GetPositionRate's vertical value leaves 0..1, or on entering a room. An arrow created in the
 * stage UI scene in OnStart is removed together with the stone in OnVanish.
 */
using System.Collections.Generic;
using System.Linq;
using umw;
using Collision2D;

namespace FENNOVEL
{
    /// <summary>
    /// 要石 でんき
    /// </summary>
    class Kanameishi : BodyActor2D
    {
        ShakeControler Shake;
        bool IsShaked;
        StaticSound SE_Dosun;
        
        int VanishCounter;
        int WaitTime;

        UI_Arrow YAJIR;
        public Kanameishi(Vector2D setpos)
        {
            SE_Dosun = SoundManager.CreateStaticSound("se/Boss/Dosun.wav", 10, Option.MaxSEVolume, false);
            InitPosition = setpos;
            SetInitData(Common.DrawingPriority.Gimmick, Common.ActorType.Gimmick, "要石");
            Position = InitPosition;
            Texture = GraphicsManager.CreateTexture("gfx/char/tenko/KanameIshi.dds");
            CanTake = false;
            IsShaked = false;
            // Updates to wait after landing before rising; VanishCounter then counts the rising
            // updates, 470 updates in all from landing to removal.
            WaitTime = 120;
            VanishCounter = 350;
        }
        public override void OnStart()
        {
            world = ((EntityStageScene)Scene).GetWorld();
            Collision2D.ObjectRectangle tRectangle = world.manager.CreateRectangle(42, 30, (ushort)(0x0010), (ushort)(0x200 | 0x100 | 0x80 | 0x40 | 0x10 | 0x2 | 0x1));//要石は地形だと思うが、よく飛ぶので少し大き目の当たり判定
            tRectangle.PosX = Position.X;
            tRectangle.PosY = Position.Y;
            tRectangle.IsHit = true;
            body = new Body(tRectangle, world);

            body.SetActor(this); //自身入れとる
            HitAttribute = new Collision2D.ObjectAttribute
            (
                body.GetShape().GetAttribute().TypeGroup,
                (ushort)(0x10),
                Collision2D.Team.Team1 | Collision2D.Team.Team2 | Collision2D.Team.Team3 | Collision2D.Team.Team4 | Collision2D.Team.Team5 | Collision2D.Team.Team6 | Collision2D.Team.Team7 | Collision2D.Team.Team8,
                Collision2D.Team.Team1 | Collision2D.Team.Team2 | Collision2D.Team.Team3 | Collision2D.Team.Team4 | Collision2D.Team.Team5 | Collision2D.Team.Team6 | Collision2D.Team.Team7 | Collision2D.Team.Team8,
                body.GetShape().Group);
            body.EnableGravityEffect(true);
            Shake = ((EntityStageScene)Scene).Shake;

            // The arrow lives in the stage UI scene rather than this scene, so OnVanish removes it
            // explicitly.
            YAJIR = new UI_Arrow(this, null, true);
            ((EntityStageScene)Scene).ParentStageManager.GetStageUIScene().AddActor(YAJIR);
            YAJIR.IsEnable = true;
        }
        public override void EnterRoom()
        {
            base.EnterRoom();
            BeVanished();
        }
        public override void OnUpdate()
        {
            if (!IsShaked)
            {
                CollisionControl();
            }
            if (OnFloor && !IsShaked)
            {
                // Latching IsShaked makes the landing effects run once; gravity off and zero
                // velocity hold the stone in place until the wait ends.
                IsShaked = true;
                Shake.SetShake(5, new Vector2D(2, 2));
                body.EnableGravityEffect(false);
                body.SetVelocityZero();
                SE_Dosun.Play(false);
            }

            if (IsShaked)
            {
                if (WaitTime > 0) 
                {
                    WaitTime--;
                }
                if (WaitTime == 0)
                {
                    // The upward impulse is applied only while the stone rises slower than 2 per
                    // update, which caps the climb speed near 2.
                    if (body.GetVelocity().Y > -2.0f)
                    {
                        body.ApplyImpulseForce(new Vector2D(0, -0.05f));
                    }
                    VanishCounter--;
                    if (VanishCounter == 0)
                    {
                        BeVanished();
                        return;
                    }
                }
            }

            // Blinking covers the last 159 updates before removal; alpha switches between 0.3 and
            // 1 every 15 ticks.
            if (VanishCounter < 160)
            {
                if (Time / 15 % 2 == 0)
                {
                    Color.A = 0.3f;
                }
                else
                {
                    Color.A = 1;
                }
            }
            //位置更新
            this.Position = body.GetPosition();

            //画面外の判定
            double rY = GetPositionRate().Y;
            // Position was just synced from the body, so this range test uses the current update's
            // position.
            if (rY < 0  || rY > 1)
            {
                BeVanished();
            }
        }
        /// <summary>
        /// 床に接しているか 頭が壁代や床に接しているか 右と左はもう考えない 要石の場合床はやってもいいけど。
        /// </summary>
        public override void CollisionControl()
        {
            Collision2D.ObjectRectangle tRectangle = (Collision2D.ObjectRectangle)body.GetShape();
            OnFloor = false;
            OnRoof = false;

            Collision2D.CollisionObject[] UnderObjects;
            HashSet<CollisionObject> CheckTarget = new HashSet<CollisionObject>();
            CheckTarget.Add(body.GetShape());

            Vector2D CorrectPos = Position;
            //足元チェック
            OnMovingFloor = false;
            // Only the area under the stone is probed: a 42x4 strip 19 px below the centre,
            // measured from Position.
            UnderObjects = GetHitRectangleObjects(CorrectPos + new Vector2D(0, 19), new Vector2D(42, 4), HitAttribute, CheckTarget.ToArray(), AllowableDip: true);
            Vector2D AdditionalPosition = CorrectPos;
            if (UnderObjects.Length > 0)
            {
                bool hantei = false;
                foreach (Collision2D.CollisionObject coll in UnderObjects)
                {
                    if (coll != null)
                    {
                        // Move areas and the player are never treated as ground.
                        if (Expand.GetBodyActor2D(coll).actorType != Common.ActorType.MoveArea && Expand.GetBodyActor2D(coll) != GetPlayer())
                        {
                            if (coll.GetType() == typeof(Collision2D.ObjectRectangle))
                            {
                                Collision2D.ObjectRectangle TouchRectangle = (Collision2D.ObjectRectangle)coll;//少し落ち気味なので床が見えなくなるがしょうがない
                                Body TouchBody = (Body)TouchRectangle.UserData;
                                float speedX = Expand.abs(TouchBody.GetVelocity().X);
                                // Bodies moving sideways are skipped unless their actor marks
                                // itself as a moving floor.
                                if (speedX > 0 && !TouchBody.GetActor().OnMovingFloor)
                                {
                                    continue;
                                }//床がX方向に移動していて移動床でない場合は考慮しない
                                float GapY = TouchRectangle.PosY - CorrectPos.Y - (TouchRectangle.Height / 2 + tRectangle.Height / 2);
                                // Within 21 px the stone counts as landed even while above the
                                // floor. Stone at Y 100 and 30 high, floor centre 150 and 64 high:
                                // GapY is 3, so OnFloor is set but nothing moves. With floor
                                // centre 145, GapY is -2 and the stone moves to 99.
                                if (Expand.abs(GapY) > 21)
                                {
                                    FixRightLeftPosition = false;
                                }
                                else
                                {
                                    if (AdditionalPosition.Y > CorrectPos.Y + GapY)
                                    {
                                        AdditionalPosition.Y = CorrectPos.Y + GapY + 1;
                                    }
                                    OnFloor = true;
                                    IsFlying = false;//持たれてない場合かつ、空中にいる場合かつ、床に乗ってる場合は飛ばない
                                    bool MovingFloor = ((Body)coll.UserData).GetActor().OnMovingFloor;
                                    hantei = true;
                                    body.SetVelocityZero();
                                }
                            }
                        }
                    }
                }
                // The position is written once after the loop, using the smallest corrected Y
                // found.
                if (hantei)
                {
                    body.SetPosition(AdditionalPosition);
                }
            }

        }
        public override void OnVanish(Actor2DReasonForVanished reason)
        {
            YAJIR.BeVanished();
            base.OnVanish(reason);
        }
    }
}
