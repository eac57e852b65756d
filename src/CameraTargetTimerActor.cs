/*
 * Invisible marker at a given position that vanishes once its inherited Time passes MaxTime, or
 * immediately when a room is entered.
 */
using umw;

namespace FENNOVEL
{
	class CameraTargetTimerActor : BaseActor2D
	{
		int MaxTime;
		public CameraTargetTimerActor(Vector2D pos, int Time)
		{
			MaxTime = Time;
			this.Position = pos;
			this.IsShown = false;
		}

		public override void EnterRoom()
		{
			this.BeVanished();
		}

		public override void OnUpdate()
		{
			if (MaxTime < Time)
			{
				this.BeVanished();
			}
		}
	}
}
