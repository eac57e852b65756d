/*
 * A door that warps the player when they stand within 20 units of it, press up, are on the floor
 * and are allowed to warp, as long as the scene is neither in camera mode nor already warping the
 * player this frame. Warps to another scene go through the stage manager. Warps within the same
 * scene glide the player toward Target over several updates, keeping player.IsWarping set until
 * they are within 1 unit.
 */
using System;

using umw;
using Collision2D;


namespace FENNOVEL
{
	class WarpDoor : BaseActor2D
	{
		Vector2D Target;
		int TargetSceneID;

		EntityStageScene ThisScene;
		int ThisSceneID;

		bool PlayerWarping;
		Player player;

		StaticSound SE_CanNotCatch;

		public WarpDoor(Vector2D InitPos , int TargetSceneID , Vector2D tar)
		{
			InitPosition = InitPos;
			Position = InitPosition;
			this.TargetSceneID = TargetSceneID;
			Target = tar;
			base.Texture =
				GraphicsManager.CreateTexture("gfx/gimmick/WarpDoor.dds");
			CenterOffset = new Vector2D(0 , 8f);
			SetInitData(Common.DrawingPriority.Gimmick ,
				Common.ActorType.Gimmick , "WarpDoor");

			SE_CanNotCatch = SoundManager.CreateStaticSound("se/player/cannotcatch.wav", 
				10,
				Option.MaxSEVolume, false);

			PlayerWarping = false;
		}

		public override void OnStart()
		{
			ThisScene = (EntityStageScene)Scene;
			ThisSceneID = ThisScene.GetSceneID();
			// A value of -1 means a warp within the current scene.
			if(TargetSceneID == -1)
				TargetSceneID = ThisSceneID;
		}

		public override void EnterRoom()
		{
			PlayerWarping = false;
		}

		public override void OnUpdate()
		{
			player = ThisScene.player;

			if(PlayerWarping == true)
			{
				var dist = Target - player.Position;
				if(dist.Length() < 1f)
				{
					PlayerWarping = false;
					player.IsWarping = false;
					return;
				}

				player.IsWarping = true;

				var speed = 10f;

				var PlayerToTargetDir = Target - player.Position;
				// Speed is one fiftieth of the remaining distance, held between 1 and 15: 600
				// units gives 12, 1000 gives 15, and 30 gives 1.
				speed = PlayerToTargetDir.Length() / 50f;
				if(speed > 15f)
					speed = 15f;
				if(speed < 1f)
					speed = 1f;

				PlayerToTargetDir.Normalize();

				// The body velocity is only the unit direction; the real move is the direct
				// position step on the next line.
				player.GetBody().SetVelocity(PlayerToTargetDir);
				player.GetBody().SetPosition(player.GetBody().GetPosition()
					+ PlayerToTargetDir * speed);
			}
			else
			{
				if((((EntityStageScene)Scene).player.Position - Position).Length() < 20f)
				{
					if( ThisScene.IsPlayerWarpOnThisFrame == false)
					{
						if( IO.GetArrowUp() == KeyState.CLICKED)
						{
							if(((EntityStageScene)Scene).IsCameraMode == false)
							{
								if(player.GetOnFloor() == true)
								{
									if(player.CanPlayerWarp() == true)
									{
										// A player who is carrying anyone gets the cannot-catch
										// sound instead of a warp.
										if(player.PlayerIsTakingAnyone() == false)
										{
											// A different scene is handed to the stage manager
											// along with the target point and the player's facing;
											// the same scene starts the glide handled above.
											if(ThisSceneID != TargetSceneID)
											{
												((EntityStageScene)Scene).ParentStageManager.
													ChangeCurrentArea(TargetSceneID, Target,
													ThisScene.player.GetPlayerDirection());
											}
											else
											{
												PlayerWarping = true;
											}
										}
										else
											SE_CanNotCatch.Play(false);
									}
								}
							}
						}
					}
				}
			}
		}
	}
}
