/*
 * Scene that hosts fade transitions between two other scenes. CreateSceneChanger adds a
 * GeneralSceneChanger actor to it, and that actor draws a full-screen fade texture whose alpha
 * follows a sine curve over ChangeTime ticks. Until the halfway tick the next scene is kept hidden
 * and paused. At the halfway tick the current scene is either vanished or only hidden and paused,
 * and the next scene is shown and resumed.
 */
using System;
using umw;

namespace FENNOVEL
{
	class SceneManager : Scene2D
	{
		public delegate void ResetFunc();


		public void CreateSceneChanger(Scene2D Current, Scene2D Next, int ChangeTime, bool VanishCurrentScene = true)
		{
			this.AddActor(new GeneralSceneChanger(Current, Next, ChangeTime, VanishCurrentScene));
		}
		public void CreateSceneChanger(Scene2D Current , Scene2D Next, int ChangeTime, bool VanishCurrentScene, Action ResetFunction)
		{
			this.AddActor(new GeneralSceneChanger(Current, Next, ChangeTime, VanishCurrentScene, ResetFunction));
		}
		public override void OnStart()
		{
			this.VirtualScreen = new RectF(0, 0, Common.GameResolution.X, Common.GameResolution.Y);
			this.Priority = (int)Common.ScenePriority.SceneChanger;
		}
		public SceneManager() : base(false) { }
	}

	class GeneralSceneChanger : Actor2DSprite
	{
		Scene2D CurrentScene;
		Scene2D NextScene;
		Action RF;
		int ChangeTime;
		bool VanishCurrentScene;
		public GeneralSceneChanger(Scene2D Current, Scene2D Next, int ChangeTime, bool VanishCurrentScene, Action Reset = null)
		{
			this.RF = Reset;
			this.VanishCurrentScene = VanishCurrentScene;
			this.CurrentScene = Current;
			this.NextScene = Next;
			this.ChangeTime = ChangeTime;
			this.DrawingPriority = 100;
		}

		public override void OnStart()
		{
			this.Texture = GraphicsManager.CreateTexture("gfx/effect/SceneChangefade.dds");
			this.CenterPosition = CenterPosition.LeftTop;
			DrawingPriority = (int)Common.DrawingPriority.All_Front;
			// When current and next are the same scene it stays visible and is only paused until
			// the swap.
			if (CurrentScene != NextScene)
			{
				NextScene.IsShown = false;
			}
			NextScene.IsUpdated = false;
		}
		
		public override void OnUpdate()
		{
			var HalfTime = ChangeTime / 2;
			// Alpha rises from 0 to 1 at HalfTime and falls back to 0 at ChangeTime; for example,
			// ChangeTime 60 and Time 15 give sin(π/4) ≈ 0.71.
			Color.A = (float)Math.Sin(this.Time / (double)ChangeTime * Math.PI);
			if ( Time < HalfTime)
			{
				if (this.CurrentScene != this.NextScene)
				{
					this.NextScene.IsShown = false;
				}
				this.NextScene.IsUpdated = false;
			}
			// The swap needs Time to equal HalfTime exactly; with an odd ChangeTime, integer
			// division rounds it down, e.g. 61 / 2 = 30.
			if (Time == HalfTime)
			{
				if (VanishCurrentScene == true)
				{
					if (this.CurrentScene != null)
					{
						this.CurrentScene.BeVanished();
					}
				}
				else
				{
					this.CurrentScene.IsShown = false;
					this.CurrentScene.IsUpdated = false;
					// The reset callback runs only on this non-vanishing path, after the current
					// scene has been hidden and paused.
					if (RF != null)
					{
						RF();
					}
				}
				this.NextScene.IsShown = true;
				this.NextScene.IsUpdated = true;
			}
			// The actor removes itself once Time passes ChangeTime, after alpha has returned to
			// zero.
			if (Time > ChangeTime)
			{
				this.BeVanished();
			}
		}
	}
}
