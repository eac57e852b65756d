/*
 * Defines a spinning star-shaped bullet in one of four colours that falls under gravity from a
 * given start velocity. Each frame OnUpdate first looks for a rigid object one step ahead; if it
 * finds one, it damages it and vanishes. Otherwise a thrown bullet damages the first enemy it
 * touches, a carried bullet follows the player, and a free bullet damages the player on contact.
 * The bullet also vanishes on entering a room, on leaving the map by more than 64 units, or when
 * Damage or Erase is called.
 */
using System.Windows.Forms;

namespace FENNOVEL
{
	/// <summary>
	/// 弾丸アクター
	/// </summary>
	class SpatterBullet : BodyActor2D
	{
        #region データ類

		/// <summary>
		/// 角速度
		/// </summary>
		float AngleVelocity;

		/// <summary>
		/// 初速度
		/// </summary>
		umw.Vector2D InitVelocity;
        bool vanishFlag;
		EffectActor vanishEffect;
		umw.StaticSound SE_Vanish;

		/// <summary>
		/// When false, OnUpdate never runs CheckAttachToRigidObject.
		/// </summary>
		bool IsCollisionToRigidObject;
		#endregion

        #region 画像データ列挙クラス
		/// <summary>
		/// Each value is the column of the 48x48 sprite cell and picks the matching vanish effect.
		/// </summary>
		public enum BulletColor
        { 
            Red=0,
            Blue=1,
            Green=2,
            Yellow =3,
        }
        #endregion

        #region 初期関数オーバーロード
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="InitPos">アクター初期座標</param>
        /// <param name="InitVelocity">アクター初速度</param>
        /// <param name="angleVelocity">角速度</param>
        /// <param name="CanTake">アクター獲得可能か</param>
        /// <param name="BC">弾丸アクターの色</param>
        public SpatterBullet(umw.Vector2D InitPos, umw.Vector2D InitVelocity, float angleVelocity, bool CanTake, BulletColor BC, bool isCollisionToRigidObject=true)
		{
            this.IsCollisionToRigidObject = isCollisionToRigidObject;
			this.InitVelocity = InitVelocity;
			this.InitPosition = InitPos;
			this.CanTake = CanTake;
			this.AngleVelocity = angleVelocity;
			this.IsFlying = false;
			this.SetInitData(Common.DrawingPriority.Enemy, Common.ActorType.Enemy, "StarBullet");

			// テクスチャ読み込み
			this.Texture = umw.GraphicsManager.CreateTexture("gfx/char/marisa/StarBullet.dds");
			this.Src = Common.CutTexture((int)BC, 0, 48, 48);
			SE_Vanish = umw.SoundManager.CreateStaticSound("se/Boss/BulletVanished.wav", 60, Option.MaxSEVolume*0.3f, false);

            switch (BC)
            {
                case BulletColor.Red:
					vanishEffect = new EffectActor("effect/RedBulletVanish.efk");
                    break;
                case BulletColor.Green:
					vanishEffect = new EffectActor("effect/GreenBulletVanish.efk");
                    break;
                case BulletColor.Blue:
					vanishEffect = new EffectActor("effect/BlueBulletVanish.efk");
                    break;
                case BulletColor.Yellow:
					vanishEffect = new EffectActor("effect/YellowBulletVanish.efk");
                    break;
            }
		}

		public override void EnterRoom()
		{
			// Entering a room removes the bullet at once, so bullets do not carry over between
			// rooms.
			this.BeVanished();
		}
		#endregion

        #region OnStart
		public override void OnStart()
		{
			this.Position = InitPosition;
            world = ((EntityStageScene)Scene).GetWorld();

			// The body is a 32x32 rectangle, smaller than the 48x48 sprite cell.
			Collision2D.ObjectRectangle rect = world.manager.CreateRectangle(32, 32,
				(ushort)2, (ushort)210);

			rect.PosX = Position.X;
			rect.PosY = Position.Y;
			rect.IsHit = true;

			body = new Body(rect, world);
			body.SetActor(this);
			body.EnableGravityEffect(true);

			// 初速度設定
			this.body.SetVelocity(this.InitVelocity);
			HitAttribute = new Collision2D.ObjectAttribute(body.GetShape().GetAttribute().TypeGroup, (ushort)Common.CollisionBits.RigidObject, (Collision2D.Team)255, (Collision2D.Team)255, body.GetShape().Group);

            // 消滅エフェクト登録
			Scene.AddActor(vanishEffect);
        }
		#endregion

		/// <summary>
		/// Probes a 5x5 square at the position one frame ahead (Position plus velocity) for rigid
		/// objects. It damages the first non-null one found and reports true, or reports false if
		/// there is none.
		/// </summary>
		public bool CheckAttachToRigidObject()
		{
			var atr = new Collision2D.ObjectAttribute(body.GetShape().GetAttribute().TypeGroup, (ushort)Common.CollisionBits.RigidObject, (Collision2D.Team)255, (Collision2D.Team)255, body.GetShape().Group);
			var objects = GetHitRectangleObjects(Position+body.GetVelocity(), new umw.Vector2D(5,5), atr, body.GetShape());

			foreach (var o in objects)
			{
				if (o != null)
				{
					Expand.GetBodyActor2D(o).Damage(this);
					return true;
				}
			}
			return false;
		}

        #region 約束事項
        public override void OnUpdate()
		{

			if ( IsCollisionToRigidObject && CheckAttachToRigidObject())
			{
				// Only this path plays the vanish sound; the enemy-hit path plays the visual
				// effect instead.
				SE_Vanish.Play(false);
				BeVanished();
				return;
			}

            // 飛翔判定
			if (IsFlying)
			{
                this.Angle += 5f; // 飛翔時は角度変化

                // 敵にはあたったら消える
                if (CollisionObjectList.Length > 0)
                {
                    foreach (var o in CollisionObjectList)
                    {
						// Only enemies that are not Bullet actors count; the first such contact is
						// damaged and ends the bullet.
						if (Expand.GetBodyActor2D(o).actorType == Common.ActorType.Enemy
							&& Expand.GetBodyActor2D(o).GetType() != typeof(Bullet))
						{
                            Expand.GetBodyActor2D(o).Damage(this);
							vanishEffect.Play(Position, true);
                            BeVanished();
                            return;
                        }
                    }
                }

            }
            // 拾われている場合は座標をプレイヤー上に
            else if (IsTaking == true)
            {
				// A carried bullet ignores gravity and sits 48 units above the player.
				this.body.EnableGravityEffect(false);
                umw.Vector2D pos = ((EntityStageScene)Scene).player.Position;
                body.SetPosition(pos + new umw.Vector2D(0, -48));
                IsFlying = false;
            }
            // 通常状態
            else
            {
                this.Angle += AngleVelocity;
                if (CheckPlayerHit())
                {
					BeVanished();
					return;
                }
            }

			// 衝突が起こった場合は位置を変更
		    this.Position = body.GetPosition();

			const int MARGIN = 64;

			// The map size in units is its tile count times 64; e.g. 20x15 tiles give 1280x960, so
			// the bullet vanishes beyond x 1344 or y 1024, or below -64 on either axis.
			umw.Vector2D size=((EntityStageScene)Scene).GetMapSizeCount()*64;

			if( this.Position.X > size.X + MARGIN
				|| this.Position.X < -MARGIN
				|| this.Position.Y > size.Y + MARGIN
				|| this.Position.Y < -MARGIN
				)
			{
				BeVanished();
				return;
			}

            this.SetPositionToInt();
		}
		#endregion

		#region 関数
		/// <summary>
		/// 獲得時の動作
		/// </summary>
		/// <returns></returns>
		public override BodyActor2D CatchActor()
		{
			this.IsTaking = true;
			// Velocity is cleared so the bullet does not drift while OnUpdate pins it above the
			// player.
			this.body.SetVelocityZero();

			return this;
		}


		/// <summary>
		/// 投擲時の動作
		/// </summary>
		/// <returns></returns>
		public override bool Throw()
		{
			this.IsFlying = true;
			this.IsTaking = false;
			this.FixRightLeftPosition = false;

			// プレイヤーの向きで速度の符合を変える
			if (GetPlayer().GetPlayerDirection() == Common.Direction.Right)
			{
				// A thrown bullet starts 42 units toward the facing side and 10 up, moving 7 units
				// per frame; with any other facing, only the flags change.
				this.body.SetPosition(GetPlayer().Position + new umw.Vector2D(42, -10));
				this.body.SetVelocity(new umw.Vector2D(7, 0));

			}
			if (GetPlayer().GetPlayerDirection() == Common.Direction.Left)
			{
				this.body.SetPosition(GetPlayer().Position + new umw.Vector2D(-42, -10));
				this.body.SetVelocity(new umw.Vector2D(-7, 0));
			}

			return true;
		}

		/// <summary>
		/// 踏みつけ時の動作
		/// </summary>
		/// <returns></returns>
		public override bool Step()
		{
			this.IsFlying = true;
			this.IsTaking = false;
			this.FixRightLeftPosition = false;

			// A stepped-on bullet restarts 32 units below the player, moving down at 7 units per
			// frame.
			this.body.SetPosition(GetPlayer().Position + new umw.Vector2D(0, 32));
			this.body.SetVelocity(new umw.Vector2D(0, 7));
			return true;
		}

        /// <summary>
        /// プレイヤーがあたっているか
        /// </summary>
        /// <returns></returns>
		public bool CheckPlayerHit()
		{
			// 近くにプレイヤーがいるか
			if (Expand.LengthLessThanValue(((EntityStageScene)Scene).player.GetBody().GetPosition(), body.GetPosition(), 20))// 一段階目はマスの大きさを考慮して20以下
			{
				((EntityStageScene)Scene).player.Damage(this);
				// The player has already been damaged; OnUpdate then vanishes the bullet.
				return true;
                
			}
            return false;
		}
        
        /// <summary>
        /// 消滅関数
        /// </summary>
		public void Erase()
		{
			this.BeVanished();
		}

		/// <summary>
		/// Any damage removes the bullet outright, the same as Erase.
		/// </summary>
		public override void Damage()
		{
			BeVanished();
		}
		#endregion
	}
}
