/*
 * Implements stage gimmicks driven by per-stage switch flags read through the scene's stage
 * params: a shutter and a toggle block that animate between passable and solid as a flag changes,
 * a one-time switch that sets such a flag, a sign scene that pauses the stage while it shows text,
 * and a block broken by explosions. Each body actor builds its collision rectangle in OnStart and
 * snaps to its current state in EnterRoom. OnUpdate then advances a per-frame timer from that
 * state. Actors that keep state across rooms save it in ExitRoom and restore it in the next
 * EnterRoom.
 */
using Collision2D;
using System.Collections.Generic;
using umw;

namespace FENNOVEL {
	/// <summary>
	/// シャッター
	/// </summary>
	class Shutter : BodyActor2D {
		private const int TimerMAX = 30;
		private readonly bool Reverse;
		private readonly int SwitchID;
		private int TogleTimer = 0;
		StaticSound SE_Open;
		StaticSound SE_Close;
		bool IsFirstOpen = true;
		public Shutter(Vector2D pos,int SwitchID,bool Reverse) {
			// The constructor argument is inverted when stored, so passing false makes
			// GetSwitchState report the negated flag. This is the opposite of TogleBlock, which
			// stores the argument as given.
			this.Reverse = !Reverse;
			InitPosition = pos;
			Position = InitPosition;
			DrawingPriority = (int)Common.DrawingPriority.Gimmick_Back;
			ActorName = "Shutter";
			this.SwitchID = SwitchID;
			HaveIgnoreList = true;
			Priority = (int)Common.UpdatePriority.AdditionalObject;
		}
		public override void OnStart() {
			Position = InitPosition;
			Texture = GraphicsManager.CreateTexture("gfx/gimmick/Shutter.dds");
			SE_Open = SoundManager.CreateStaticSound("se/gimmick/ShutterOpen.wav", 3, Option.MaxSEVolume * 0.7f, false);
			SE_Close = SoundManager.CreateStaticSound("se/gimmick/ShutterClose.wav", 3, Option.MaxSEVolume * 0.7f, false);
			Src = Common.CutTexture(0, 0, 64, 64);
			world = ((EntityStageScene)Scene).GetWorld();
			// The collision rectangle is 48 wide while the sprite cut is 64 wide, so the solid
			// area is narrower than the drawn shutter.
			ObjectRectangle rect = world.manager.CreateRectangle(48f, 64f, (ushort)Common.CollisionBits.RigidObject, (ushort)787);
			rect.PosX = Position.X;
			rect.PosY = Position.Y;
			rect.IsHit = true;
			CenterOffset = new Vector2D(0, 1);
			body = new Body(rect, world);
			body.IsFixed = true;
			body.SetActor(this);
			HitObjects = new HashSet<BodyActor2D>();
		}
		public override void EnterRoom() {
			if(GetSwitchState()) {
				// Entering a room jumps straight to the end state with no animation or sound.
				// IsFirstOpen is true only when the room is entered with the switch on, so the
				// camera pan further down can fire at most once per visit.
				TogleTimer = TimerMAX;
				body.GetShape().IsHit = true;
				Src = Common.CutTexture(0, 0, 64, 96);
				IsFirstOpen = true;
			} else {
				TogleTimer = 0;
				body.GetShape().IsHit = false;
				Src = Common.CutTexture(10, 0, 64, 96);
				IsFirstOpen = false;
			}
			// Clears contacts left over from the previous room so that the HitObjects bookkeeping
			// starts empty.
			CollisionObjectList = new CollisionObject[0];
		}
		public bool GetSwitchState() {
			bool result = ((EntityStageScene)Scene).GetStageparams().SwitchFlag[SwitchID];
			if(Reverse) return result == false;
			else return result;
		}
		public override void OnUpdate() {
			Position = body.GetPosition();
			if(GetSwitchState()) {
				// While the timer climbs, the shape is not solid and every body it overlaps is
				// recorded in HitObjects. Frame x = 10*T/30 in integer math, so T=1 gives column
				// 10, T=15 gives column 5 and T=30 gives column 0.
				if(TogleTimer < TimerMAX) {
					if(TogleTimer == 0) {
						SE_Open.Play(false);
					}
					TogleTimer++;
					body.GetShape().IsHit = false;
					int x = (10 * TogleTimer) / TimerMAX;
					Src = Common.CutTexture(10-x, 0, 64, 96);
					if(CollisionObjectList.Length > 0) {
						foreach(CollisionObject co in CollisionObjectList) {
							HitObjects.Add(((Body)co.UserData).GetActor());
						}
					}
				} else {
					// Once settled, the shape becomes solid. HitObjects is narrowed to actors that
					// were already recorded and whose shape still appears in the contact list,
					// compared by reference. An actor caught inside during the animation therefore
					// stays listed until it stops touching. An empty contact list clears the set.
					body.GetShape().IsHit = true;
					TogleTimer = TimerMAX;
					if(CollisionObjectList.Length == 0) {
						HitObjects.Clear();
					} else {
						HashSet<BodyActor2D> newObj = new HashSet<BodyActor2D>();
						foreach(CollisionObject co in CollisionObjectList) {
							bool flag = false;
							foreach(BodyActor2D b in HitObjects) {
								if(co == b.GetBody().GetShape()) {
									flag = true;
									break;
								}
							}
							if(flag) {
								newObj.Add(Expand.GetBodyActor2D(co));
							}
						}
						HitObjects = newObj;
					}
				}
			} else {
				if(TogleTimer > 0) {
					// 29 is the first value reached when counting down from TimerMAX, so the sound
					// and camera pan trigger only when reversal starts from the fully settled
					// state. A reversal that begins mid-animation skips them.
					if(TogleTimer == 29) {
						SE_Close.Play(false);
						StageManagerScene SMS = ((EntityStageScene)Scene).ParentStageManager;
						// The camera pan is skipped in time-attack mode, and IsFirstOpen is
						// cleared so it does not repeat until EnterRoom sets it again.
						if(IsFirstOpen && SMS.TimeAttackMode == false) {
							IsFirstOpen = false;
							CameraTargetTimerActor target = new CameraTargetTimerActor(Position, 90);
							((EntityStageScene)Scene).GetCamera().SetTarget(target);
							Scene.AddActor(target);
						}
					}
					TogleTimer--;
					body.GetShape().IsHit = false;
					// Same frame formula as the climb, run backwards: T=29 gives x=9, so column 1,
					// and T=0 gives column 10.
					int x = (10 * TogleTimer) / TimerMAX;
					Src = Common.CutTexture(10-x, 0, 64, 96);
				} else {
					body.GetShape().IsHit = false;
					TogleTimer = 0;
				}

			}
			Expand.ToInteger(Position);
		}
	}
	/// <summary>
	/// 透明トグル
	/// </summary>
	class TogleBlock : BodyActor2D {
		private const int TimerMAX = 10;
		private readonly bool Reverse;
		private readonly int SwitchID;
		private int TogleTimer = 0;
		public TogleBlock(Vector2D pos,int SwitchID,bool Reverse) {
			// Unlike Shutter, Reverse is kept as given, so true makes the block respond to the
			// negated flag.
			this.Reverse = Reverse;
			InitPosition = pos;
			Position = InitPosition;
			DrawingPriority = 3;
			ActorName = "TogleBlock";
			this.SwitchID = SwitchID;
			HaveIgnoreList = true;
			Priority = (int)Common.UpdatePriority.AdditionalObject;
		}
		public override void OnStart() {
			Position = InitPosition;
			Texture = GraphicsManager.CreateTexture("gfx/gimmick/TogleBlock.dds");
			Src = Common.CutTexture(0, 0, 64, 64);
			world = ((EntityStageScene)Scene).GetWorld();
			ObjectRectangle rect = world.manager.CreateRectangle(64f, 64f, (ushort)Common.CollisionBits.RigidObject, (ushort)787);
			rect.PosX = Position.X;
			rect.PosY = Position.Y;
			rect.IsHit = true;
			body = new Body(rect, world);
			body.IsFixed = true;
			body.SetActor(this);
			HitObjects = new HashSet<BodyActor2D>();

		}
		public override void EnterRoom() {
			if(GetSwitchState()) {
				TogleTimer = TimerMAX;
				body.GetShape().IsHit = true;
				Src = Common.CutTexture(0, 0, 64, 64);
			} else {
				TogleTimer = 0;
				body.GetShape().IsHit = false;
				Src = Common.CutTexture(2, 0, 64, 64);
			}
			CollisionObjectList = new CollisionObject[0];
		}
		public bool GetSwitchState() {
			bool result = ((EntityStageScene)Scene).GetStageparams().SwitchFlag[SwitchID];
			if(Reverse) return result == false;
			else return result;
		}
		public override void OnUpdate() {
			Position = body.GetPosition();
			if(GetSwitchState()) {
				if(TogleTimer < TimerMAX) {
					TogleTimer++;
					body.GetShape().IsHit = false;
					// Frame column is 2 - 0.3*T, clamped to 0..2 and truncated. T=1 gives 1.7, so
					// column 1. T=4 gives 0.8, so column 0. From T=7 on the value is negative and
					// clamps to 0, so the visible change finishes well before TimerMAX.
					float x = 3 * (TogleTimer / 10.0f);
					x = 2 - x;
					if(x < 0) x = 0;
					if(x > 2) x = 2;
					Src = Common.CutTexture((int)x, 0, 64, 64);
					if(CollisionObjectList.Length > 0) {
						foreach(CollisionObject co in CollisionObjectList) {
							HitObjects.Add(((Body)co.UserData).GetActor());
						}
					}
				} else {
					// Same contact pruning as Shutter: only actors already in HitObjects that
					// still overlap are kept.
					body.GetShape().IsHit = true;
					TogleTimer = TimerMAX;
					if(CollisionObjectList.Length == 0) {
						HitObjects.Clear();
					} else {
						HashSet<BodyActor2D> newObj = new HashSet<BodyActor2D>();
						foreach(CollisionObject co in CollisionObjectList) {
							bool flag = false;
							foreach(BodyActor2D b in HitObjects) {
								if(co == b.GetBody().GetShape()) {
									flag = true;
									break;
								}
							}
							if(flag) {
								newObj.Add(Expand.GetBodyActor2D(co));
							}
						}
						HitObjects = newObj;
					}
				}
			} else {
				if(TogleTimer > 0) {
					TogleTimer--;
					body.GetShape().IsHit = false;
					float x = 3 * (TogleTimer / 10.0f);
					x = 2 - x;
					if(x < 0) x = 0;
					if(x > 2) x = 2;
					Src = Common.CutTexture((int)x, 0, 64, 64);
				} else {
					body.GetShape().IsHit = false;
					TogleTimer = 0;
				}

			}
		}
	}
	class OneTimeSwitchSwitch : BodyActor2D {
		private readonly int SwitchID;
		private bool OldSwitchState;
		StaticSound SE_Togle;
		EffectActor ChangeEffect;
		public OneTimeSwitchSwitch(Vector2D initPoint,int SwitchID) {
			InitPosition = initPoint;
			this.SwitchID = SwitchID;
			Position = InitPosition;
			CanTake = false;
			OldSwitchState = false;
			ActorName = "OneTimeSwitch";
			actorType = Common.ActorType.Switch;
		}
		public override void EnterRoom() {
			Position = InitPosition;
			// Writes the saved state back into the stage flag on every entry. On the first entry
			// this forces the flag to false, and afterwards it restores whatever ExitRoom
			// captured.
			SetSwitchState(OldSwitchState);
			if(OldSwitchState) {
				Src = Common.CutTexture(1, 0, 32, 32);
			} else {
				Src = Common.CutTexture(0, 0, 32, 32);
			}
			CollisionObjectList = new CollisionObject[0];
		}
		public override void ExitRoom() {
			OldSwitchState = GetSwitchState();
		}
		public override void OnStart() {
			SE_Togle = umw.SoundManager.CreateStaticSound("se/switch/switchtogle.wav", 10, Option.MaxSEVolume, false);
			DrawingPriority = (int)Common.DrawingPriority.Gimmick;
			CanPlayerControlThisActor = false;
			IsFlying = false;
			Texture = GraphicsManager.CreateTexture("gfx/gimmick/OneTimeSwitch.dds");
			Position = InitPosition;
			world = ((EntityStageScene)Scene).GetWorld();
			ObjectRectangle rect = world.manager.CreateRectangle(32, 32, (ushort)Common.CollisionBits.Sensor, (ushort)178);
			rect.PosX = Position.X;
			rect.PosY = Position.Y;
			rect.IsHit = true;
			this.body = new Body(rect, world);
			this.body.EnableGravityEffect(false);
			this.body.SetActor(this);
			ChangeEffect = new EffectActor("effect/GetKeyR.efk");
			Scene.AddActor(ChangeEffect);
			Position = this.body.GetPosition();
		}
		public override void OnUpdate() {
			Position = this.body.GetPosition();
			if(GetSwitchState()) {
				Src = Common.CutTexture(1, 0, 32, 32);
				// Once the flag is on, the sensor stops hitting, so the switch cannot be touched
				// again. Nothing in this class ever sets the flag back to false.
				body.GetShape().IsHit = false;
			} else {
				Src = Common.CutTexture(0, 0, 32, 32);
				body.GetShape().IsHit = true;
			}
		}
		public override void SensorTouch(BodyActor2D Reason) {
			// Only the off-to-on transition plays the sound and effect, so repeated touches in the
			// same frame have no extra result.
			if(GetSwitchState() == false) {
				SetSwitchState(true);
				SE_Togle.Play(false);
				ChangeEffect.SetSize(new Vector2D(1.5f, 1.5f));
				ChangeEffect.Play(Position, false);
			}
		}
		protected bool GetSwitchState() {
			return ((EntityStageScene)Scene).GetStageparams().SwitchFlag[SwitchID];
		}
		protected void SetSwitchState(bool State) {
			((EntityStageScene)Scene).GetStageparams().SwitchFlag[SwitchID] = State;
		}
		public override void Damage() {
			// Damage goes through the same path as a touch. The null reason is ignored by
			// SensorTouch.
			SensorTouch(null);
		}
	}
	/// <summary>
	/// 立て看板
	/// </summary>
	class SignScene :Scene2D {
		string text;
		Actor2DText Mess;
		Actor2DSprite Back;
		EntityStageScene ESS;
		public SignScene (EntityStageScene ESS,string Text):base(false) {
			text = Text;
			// Stops the stage scene from updating while the sign is open. OnUpdated re-applies
			// this every frame, so nothing else can resume the stage until a key is pressed.
			ESS.IsUpdated = false;
			VirtualScreen = new RectF(0, 0,
				Common.GameResolution.X, Common.GameResolution.Y);
			Priority = (int)Common.UpdatePriority.Effect;
			this.ESS = ESS;
		}
		public override void OnStart() {
			SoundManager.CreateStaticSound("se/gimmick/window.wav", 5,Option.MaxSEVolume, false).Play(false);
			Back = new Actor2DSprite() {
				Texture = GraphicsManager.CreateTexture("gfx/StageChose/ui_canvas.dds"),
				CenterPosition = CenterPosition.LeftTop,
				Position = new Vector2D(30,0),
				DrawingPriority = (int)Common.DrawingPriority.Effect_Back
			};
			// The backdrop starts fully transparent and fades in over OnUpdated calls.
			Back.Color.A = 0;
			AddActor(Back);
			Mess = new Actor2DText() {
				Position = new Vector2D(100, 90),
				Font = Common.UzuraFont_mini,
				CenterPosition = CenterPosition.LeftTop,
				DrawingPriority = (int)Common.DrawingPriority.Effect_Front,
				Text = text,
				IsShown = false
			};
			AddActor(Mess);
		}
		public override void OnUpdated() {
			ESS.IsUpdated = false;
			// Alpha rises by 0.2 per update, so the backdrop is opaque after about five frames.
			// Input is ignored until then.
			if(Back.Color.A < 1) {
				Back.Color.A += 0.2f;
			} else {
				// Either the attack key or the jump key closes the sign: the stage resumes and
				// this scene is removed. Otherwise the text is revealed on the first frame after
				// the fade.
				if(IO.GetAttackKeyState() == KeyState.CLICKED || IO.GetJumpKeyState() == KeyState.CLICKED) {
					ESS.IsUpdated = true;
					BeVanished();
				} else {
					if(Mess.IsShown == false) {
						Mess.IsShown = true;
					}
				}
			}
		}
	}
	/// <summary>
	/// 壊せる壁
	/// </summary>
	class IWA:BodyActor2D {
		bool isActive;
		bool OldActive;
		bool VanishFlag;
		int VanishTimer;
		EffectActor Break;
		StaticSound SE;
		public IWA(Vector2D Pos) {
			InitPosition = Pos;
			Position = Pos;
			SetInitData(Common.DrawingPriority.Gimmick, Common.ActorType.Gimmick, "IWA");
			isActive = true;
			OldActive = true;
		}
		public override void OnStart() {
			Texture = GraphicsManager.CreateTexture("gfx/gimmick/IwaBlock.dds");
			world = ((EntityStageScene)Scene).GetWorld();
			ObjectRectangle rect = world.manager.CreateRectangle(64, 64, (ushort)Common.CollisionBits.RigidObject, (ushort)819);
			rect.PosX = Position.X;
			rect.PosY = Position.Y;
			rect.IsHit = true;
			body = new Body(rect, world);
			body.IsFixed = true;
			body.SetActor(this);
			Break = new EffectActor("effect/BreakIWA.efk");
			Break.SetSize(new Vector2D(3, 3));
			Scene.AddActor(Break);
			SE = SoundManager.CreateStaticSound("se/gimmick/BreakIWA.wav", 1, Option.MaxSEVolume, false);
		}
		public override void Damage(BodyActor2D Reason) {
			// Only explosion actors start the break, and VanishFlag makes later hits during the
			// countdown do nothing.
			if(Reason.actorType == Common.ActorType.Explosion && VanishFlag == false) {
				VanishFlag = true;
				VanishTimer = 80;
			}
		}
		public override void EnterRoom() {
			// Restores the state saved by ExitRoom. A block left mid-countdown is still active and
			// comes back whole, because VanishFlag is reset. A block that already broke stays
			// hidden, non-solid and not updated.
			isActive = OldActive;
			if(isActive) {
				IsUpdated = true;
				IsShown = true;
				Scale = new Vector2D(1, 1);
				Color = Color.White;
				body.GetShape().IsHit = true;
				VanishFlag = false;
			} else {
				body.GetShape().IsHit = false;
				IsShown = false;
				IsUpdated = false;
			}
		}
		public override void ExitRoom() {
			OldActive = isActive;
		}
		public override void OnUpdate() {
			if(VanishFlag) {
				if(VanishTimer > 0) {
					VanishTimer--;
					// The color flips every 10 frames: 79 to 70 gives 7, which is odd, so the
					// block is gray, and 69 to 60 gives 6, so it is white. Scale shrinks linearly,
					// for example 40/80 = 0.5.
					if((VanishTimer / 10) % 2 == 0) {
						Color = Color.White;
					} else {
						Color = Color.Gray;
					}
					float x = VanishTimer / 80.0f;
					Scale = new Vector2D(x, x);
				} else 
					if(VanishTimer == 0) {
					IsShown = false;
					VanishTimer = -1;
					body.GetShape().IsHit = false;
					isActive = false;
					IsUpdated = false;
					Break.Play(Position, false);
					SE.Play(false);
				}
			}
			Expand.ToInteger(Position);
		}

	}
}
