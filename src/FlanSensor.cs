/*
 * Proximity trigger that reveals and starts a Flan actor when the player comes within 64 units.
 * OnStart reuses an existing Flan in the scene or adds a new one at TarPos, and EnterRoom hides
 * and freezes it again. On trigger it switches the BGM, points the camera at a 60-tick timer actor
 * placed at TarPos, plays a charge sound and enables the Flan.
 */
using System;
using System.Linq;
using umw;

namespace FENNOVEL
{
	class FlanSensor : BaseActor2D
	{
		Vector2D TarPos;
		bool IsActivated = false;
		Flan flan;
		StaticSound SE_Charge;
		public FlanSensor(Vector2D InitPos ,Vector2D TarPos)
		{
			this.Position = InitPos;
			this.TarPos = TarPos;
			IsActivated = false;
			SE_Charge = SoundManager.CreateStaticSound("se/Boss/charge.wav", 5, Option.MaxSEVolume, false);
		}

		public override void OnStart()
		{
			base.OnStart();
			// The match is on the exact type, so a subclass of Flan is not reused.
			var flans = Scene.AllActors.Where(p => p.GetType() == typeof(Flan));
			if (flans.Count() == 0)
			{
				flan = new Flan(TarPos);
				Scene.AddActor(flan);
			}
			else
			{
				flan = (Flan)flans.First();
			}
		}

		public override void EnterRoom()
		{
			this.IsActivated = false;
			this.flan.IsUpdated = false;
			this.flan.IsShown = false;
		}

		public override void OnUpdate()
		{
			var stage = (Scene as EntityStageScene);
			var player = (Scene as EntityStageScene).player;

			// A Flan that is already updating counts as triggered, so the trigger block below
			// cannot run again.
			if (this.flan.IsUpdated == true)
			{
				IsActivated = true;
			}
			// IsActivated limits this block to one run per room entry, because EnterRoom is what
			// clears it.
			if (Expand.LengthLessThanValue(this.Position, player.Position,64) && IsActivated== false)
			{
				IsActivated = true;
				Common.BGM.SetBGM("music/knot.ogg", 19.872f, 108.152f, false);

				CameraTargetTimerActor ki;
				ki = new CameraTargetTimerActor(this.TarPos, 60);
				Scene.AddActor(ki);
				stage.GetCamera().SetTarget(ki);
				this.flan.IsUpdated = true;
				this.flan.IsShown = true;
				SE_Charge.Play(false);
			}
		}
	}
}
