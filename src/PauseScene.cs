/*
 * Pauses a running stage and offers four choices: continue, restart the area, restart the stage,
 * or give up. OnStart halts the current stage scene and the stage manager and lowers the music,
 * and OnVanish undoes all of that, so every way out restores play. The jump key confirms a choice
 * and plays its animation; when KetteiFinish reports it is done, Kettei either resumes play or
 * opens a QuestionScene and stops updating until the answer comes back through GetQuestionResult.
 * The attack key cancels the pause.
 */
using umw;
namespace FENNOVEL
{
	class PauseScene : Scene2DPlus
	{
		StageManagerScene SMS;

		/// <summary>
		/// The MenuItem values 0 to 3 are used directly as indexes into menu, so the enum order
		/// must match the array order.
		/// </summary>
		MenuItem CurrentMenuItem;

		StaticSound cursoleSE;
		StaticSound KetteiSE;
		StaticSound CancelSE;

		MenuActor[] menu;

		/// <summary>
		/// Once set, all input is ignored until the chosen item's animation ends; only a "no"
		/// answer clears it again.
		/// </summary>
		bool KetteiFlag;

		public PauseScene(StageManagerScene sms)
		{
			SMS = sms;
			VirtualScreen = new umw.RectF(0, 0, Common.GameResolution.X, Common.GameResolution.Y);
		}

		enum MenuItem
		{
			Continue,
			RestartFromHere,
			RestartFromFirst,
			GiveUp
		}

		public override void OnStart()
		{
			// Both are halted here and set back to updating in OnVanish.
			SMS.GetCurrentStageScene().IsUpdated = false;
			SMS.IsUpdated = false;

			Priority = (int)Common.ScenePriority.Pause;

			SoundManager.CreateStaticSound("se/ui/pause.wav", 5, Option.MaxSEVolume).Play();

			cursoleSE = SoundManager.CreateStaticSound("se/ui/cursor.wav", 5, Option.MaxSEVolume);
			KetteiSE = SoundManager.CreateStaticSound("se/ui/kettei.wav", 5, Option.MaxSEVolume);
			CancelSE = SoundManager.CreateStaticSound("se/ui/cancel.wav", 5, Option.MaxSEVolume);

			// Thirty percent of the maximum while paused; OnVanish restores the full volume.
			Common.BGM.SetVolume(Option.MaxBGMVolume * 0.3f);

			menu = new MenuActor[4];
			menu[0] = new MenuActor(new Vector2D(320, 100), GraphicsManager.CreateTexture("gfx/ui/pause/Continue.dds"));
			menu[1] = new MenuActor(new Vector2D(320, 190), GraphicsManager.CreateTexture("gfx/ui/pause/FromHere.dds"));
			menu[2] = new MenuActor(new Vector2D(320, 280), GraphicsManager.CreateTexture("gfx/ui/pause/FromFirst.dds"));
			menu[3] = new MenuActor(new Vector2D(320, 370), GraphicsManager.CreateTexture("gfx/ui/pause/GiveUp.dds"));

			for(int i = 0; i < 4; i++)
			{
				AddActor(menu[i]);
			}

			CurrentMenuItem = MenuItem.Continue;
			menu[0].IsSelected = true;
			menu[1].IsSelected = false;
			menu[2].IsSelected = false;
			menu[3].IsSelected = false;
		}

		public override void OnUpdated()
		{
			// While the confirm animation plays, each update only polls it and returns, so cursor
			// keys and cancel do nothing.
			if (KetteiFlag)
			{
				if (menu[(int)CurrentMenuItem].KetteiFinish())
				{
					Kettei();
				}
				return;
			}

			for (int i = 0; i < 4; i++)
			{
				if (i == (int)CurrentMenuItem)
				{
					menu[i].IsSelected = true;
				}
				else
				{
					menu[i].IsSelected = false;
				}
			}

			// Cancelling vanishes the scene, and OnVanish resumes the stage and the music.
			if (IO.GetAttackKeyState() == KeyState.CLICKED)
			{
				CancelSE.Play();
				BeVanished();
				return;
			}

			if (IO.GetJumpKeyState() == KeyState.CLICKED)
			{
				KetteiFlag = true;
				menu[(int)CurrentMenuItem].Kettei();
				KetteiSE.Play();
				return;
			}

			if (IO.GetArrowDown() == KeyState.CLICKED)
			{
				// Wraps at the end: GiveUp is 3, and (3 + 1) % 4 = 0 selects Continue.
				CurrentMenuItem = (MenuItem)(((int)CurrentMenuItem + 1) % 4);
				cursoleSE.Play();
			}
			if (IO.GetArrowUp() == KeyState.CLICKED)
			{
				// Adding 4 keeps the left operand non-negative, because C# % takes the sign of the
				// dividend: from Continue, (0 - 1 + 4) % 4 = 3 selects GiveUp.
				CurrentMenuItem = (MenuItem)(((int)CurrentMenuItem - 1 + 4) % 4);
				cursoleSE.Play();
			}
		}

		/// <summary>
		/// The question IDs 1, 2 and 3 passed here are the cases that GetQuestionResult switches
		/// on. KetteiFlag stays set while a question is open, so the menu stays locked.
		/// </summary>
		void Kettei()
		{
			switch (CurrentMenuItem)
			{
				case MenuItem.Continue:
					BeVanished();	//ゲーム再開
					break;
				case MenuItem.RestartFromHere:
					QuestionScene qs = new QuestionScene("ここからやりなおす？",1, this);
					Core.AddScene(qs);
					IsUpdated = false;
					break;
				case MenuItem.RestartFromFirst:
					QuestionScene qs2 = new QuestionScene("さいしょからやりなおす？", 2, this);
					Core.AddScene(qs2);
					IsUpdated = false;
					break;
				case MenuItem.GiveUp:
					QuestionScene qs3 = new QuestionScene("あきらめて\nステージ選択にもどる？", 3, this);
					Core.AddScene(qs3);
					IsUpdated = false;
					break;
			}
		}

		public override void GetQuestionResult(int QuestionID, bool Result)
		{
			// A "no" answer unlocks the menu and resumes this scene's updates, leaving the current
			// selection as it was.
			if(!Result)
			{
				KetteiFlag = false;
				IsUpdated = true;
				return;
			}

			switch(QuestionID)
			{
				case 3:
					// The EX world has its own stage select scene; both branches vanish the stage
					// manager and hide the menu actors.
					if (SMS.ThisWorld != Common.WorldList.EX)
					{
						ChooseStageScene next = new ChooseStageScene(SMS.ThisWorld, (int)SMS.ThisStage, false);
						Core.AddScene(next);
						SMS.BeVanished();
						Common.sceneManager.CreateSceneChanger(this, next, 30, true);
						foreach(MenuActor ma in menu)
						{
							if(ma != null)
							{
								ma.IsShown = false;
								ma.BeVanished();
							}
						}
					}
					else
					{
						ChooseEXStageScene next = new ChooseEXStageScene((int)SMS.ThisStage, false);
						Core.AddScene(next);
						SMS.BeVanished();
						Common.sceneManager.CreateSceneChanger(this, next, 30, true);
						foreach (MenuActor ma in menu)
						{
							if (ma != null)
							{
								ma.IsShown = false;
								ma.BeVanished();
							}
						}
					}
					break;
				case 2:
					foreach (MenuActor ma in menu)
					{
						if (ma != null)
						{
							ma.IsShown = false;
							ma.BeVanished();
						}
					}

					// World and stage are passed both with the +1 numbering used for save data and
					// as the enum values. The transition runs from the old stage manager to the
					// new one.
					StageManagerScene newSMS = CreateStageManagerFromMapData.CreateStageManagerScene((int)SMS.ThisWorld + 1, (int)SMS.ThisStage + 1, SMS.ThisWorld, SMS.ThisStage, SMS.TimeAttackMode);
					Core.AddScene(newSMS);
					Common.sceneManager.CreateSceneChanger(SMS, newSMS, 30, true);

					BeVanished();
					// OnVanish sets the current stage scene back to updating; this keeps it halted
					// while the restart transition runs.
					SMS.GetCurrentStageScene().IsUpdated = false;
					break;
				case 1:
					foreach (MenuActor ma in menu)
					{
						if (ma != null)
						{
							ma.IsShown = false;
							ma.BeVanished();
						}
					}
					BeVanished();									//現在のエリアの始めに戻る
					SMS.GetCurrentStageScene().IsUpdated = false;
					// Runs a 60-update transition from the current area to itself that calls its
					// Initialize.
					SMS.RestartThisArea();
					break;
			}
		}

		/// <summary>
		/// Runs on every exit, including Continue, cancel and each confirmed question, and undoes
		/// what OnStart halted.
		/// </summary>
		public override void OnVanish()
		{
			foreach (MenuActor ma in menu)
			{
				if (ma != null)
				{
					ma.IsShown = false;
					ma.BeVanished();
				}
			}
			SMS.GetCurrentStageScene().IsUpdated = true;
			SMS.IsUpdated = true;
			Common.BGM.SetVolume(Option.MaxBGMVolume);
		}

		public override void OnDraw()
		{
			// A lighter dim than the game-over screen: 0.5 alpha at priority 17.
			DrawRectangle(new Vector2D(0, 0), new Vector2D(), CenterPosition.LeftTop, 0, new Vector2D(1.0f, 1.0f),
				new umw.RectF(0, 0, 640, 480), null, new Color(0.0f, 0.0f, 0.0f, 0.5f), AlphaBlend.Trans, 17);
			base.OnDraw();
		}
	}
}
