/*
 * Moves a hidden camera actor toward a target each update and keeps its view inside the map. When
 * the target is missing or dead, the scene's player becomes the target. The player and
 * CameraTargetTimerActor targets are chased with a dead zone and a speed that grows with distance,
 * while any other target is jumped to at once. The new position is clamped to map bounds built
 * from the tile count and the game resolution. The step taken is kept in Velocity, which other
 * code reads through GetCameraVelocity after OnUpdate.
 */
using umw;

namespace FENNOVEL
{
    /// <summary>
    /// カメラ
    /// </summary>
    class Camera : BaseActor2D
    {
        Actor2D Target;
        /// <summary>
        /// Step applied by the last OnUpdate, rebuilt from zero every update; an axis clamped at a
        /// map edge reads zero here.
        /// </summary>
        Vector2D Velocity;

        /// <summary>
        /// カメラ カメラが第一の場合はカメラのターゲットを渡す
        /// </summary>
        public Camera(Actor2D target)
        {
            this.Target = target;
            // Hidden so the camera actor itself is not drawn.
            IsShown = false;
        }

        public override void OnUpdate()
        {
            if (Target == null || !Target.IsAlive)//ターゲットがいなければプレイヤーを取る
            {
                Target = ((EntityStageScene)Scene).player;
            }

            // Only a player target gets the stronger gains of the first easing branch.
            bool FirstCameraFlag = Target == ((EntityStageScene)Scene).player;

            Vector2D TargetInterval_Temp = new Vector2D();//動いてからの距離
            Velocity = new Vector2D();//返すベロシティ

            TargetInterval_Temp = Target.Position - this.Position;

            Vector2D Goto = new Vector2D();

            if (FirstCameraFlag || Target.GetType() == typeof(CameraTargetTimerActor))
            {
                if (FirstCameraFlag)
                {
                    // Player target: no movement while the horizontal gap is 20 px or less; past
                    // that the step is 40% of the excess, e.g. a gap of 70 gives (70-20)*0.4 = 20
                    // px toward the target.
                    if (Expand.abs(TargetInterval_Temp.X) > 20)//X方向のベロシティ計算
                    {
                        if (TargetInterval_Temp.X > 0)
                        {
                            Velocity.X = 1;
                        }
                        else
                        {
                            Velocity.X = -1;
                        }
                        float dis_x = (Expand.abs(TargetInterval_Temp.X) - 20);
                        Velocity.X *= (dis_x * 0.4f);
                    }

                    if (Expand.abs(TargetInterval_Temp.Y) > 30)//Y方向のベロシティ計算
                    {
                        if (TargetInterval_Temp.Y > 0)
                        {
                            Velocity.Y = 1;
                        }
                        else
                        {
                            Velocity.Y = -1;
                        }
                        float dis_y = (Expand.abs(TargetInterval_Temp.Y) - 30);
                        // The vertical factor rises with distance, so far targets are caught
                        // faster: a gap of 130 gives dis_y 100, rate 0.02 + 100/2500 = 0.06 and a
                        // 6 px step.
                        float rate = 0.02f + (Expand.abs(TargetInterval_Temp.Y) - 30) / 2500;
                        Velocity.Y *= (dis_y * rate);
                    }
                }
                else
                {
                    if (Expand.abs(TargetInterval_Temp.X) > 20)//X方向のベロシティ計算
                    {
                        if (TargetInterval_Temp.X > 0)
                        {
                            Velocity.X = 1;
                        }
                        else
                        {
                            Velocity.X = -1;
                        }
                        float dis_x = (Expand.abs(TargetInterval_Temp.X) - 20);
                        // Timer targets use half the horizontal gain, so the same 70 px gap moves
                        // only 10 px.
                        Velocity.X *= (dis_x * 0.2f);
                    }

                    if (Expand.abs(TargetInterval_Temp.Y) > 30)//Y方向のベロシティ計算
                    {
                        if (TargetInterval_Temp.Y > 0)
                        {
                            Velocity.Y = 1;
                        }
                        else
                        {
                            Velocity.Y = -1;
                        }
                        float dis_y = (Expand.abs(TargetInterval_Temp.Y) - 30);
                        // The larger divisor keeps the rate flatter than for the player: a 130 px
                        // gap gives rate 0.03 and a 3 px step.
                        float rate = 0.02f + (Expand.abs(TargetInterval_Temp.Y) - 30) / 10000;
                        Velocity.Y *= (dis_y * rate);
                    }
                }
                
                Goto = Position + Velocity;
            }
            else
            {
                // Any other target type is reached in one jump with no easing, and Velocity
                // becomes the whole jump.
                Goto = Target.Position;
                Velocity = Goto - Position;
            }
            
            //タイル以上見えない様に修正
            Vector2D TempSize = ((EntityStageScene)Scene).GetMapSizeCount() * 64f;
            // Map size in pixels is tile count times 64; the camera centre keeps half the
            // resolution (integer division) from the left and top map edges, with the 32 and 64 px
            // offsets below shifting the top and far limits.
            Point2D ViewSize = new Point2D((int)Common.GameResolution.X, (int)Common.GameResolution.Y);

            if (Goto.X < ViewSize.X / 2)
            {
                Goto.X = ViewSize.X / 2;
                // Clamping zeroes only the clamped axis of Velocity, so readers of
                // GetCameraVelocity see no scroll against an edge.
                Velocity = new Vector2D(0, Velocity.Y);
            }
            if (Goto.X > TempSize.X - ViewSize.X / 2 - 32f)
            {
                Goto.X = TempSize.X - ViewSize.X / 2 - 32f;
                Velocity = new Vector2D(0, Velocity.Y);
            }


            if (Goto.Y < ViewSize.Y / 2 - 32)
            {
                Goto.Y = ViewSize.Y / 2 - 32;
                Velocity = new Vector2D(Velocity.X, 0);
            }
            if (Goto.Y > TempSize.Y - ViewSize.Y / 2 - 64f)
            {
                Goto.Y = TempSize.Y - ViewSize.Y / 2 - 64f;
                Velocity = new Vector2D(Velocity.X, 0);
            }
            Position = Goto;
            Expand.ToInteger(Position);
        }

        /// <summary>
        /// Takes effect on the next OnUpdate, where a null or dead target is replaced by the
        /// player.
        /// </summary>
        public void SetTarget(Actor2D Target)
        {
            this.Target = Target;
        }

        public Vector2D GetCameraVelocity()
        {
            return this.Velocity;
        }

        public override void EnterRoom()
        {
            // Jumps straight to the current Target with no easing or map clamp; unlike OnUpdate
            // there is no fallback to the player, so Target must already be set.
            Position = Target.Position;
        }
    }
}
