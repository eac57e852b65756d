/*
 * Runs one stage built from several areas, with one EntityStageScene per MapData entry, and only
 * the current area is started. Initialize creates the UI scene, the fade sprite and every area,
 * starts area 0, picks the music and shows the stage name. Each update drives the 30-step fade
 * between areas, swapping areas at its midpoint, and counts down after a clear. ChangeCurrentArea
 * and StageGoal clone the player data and stage params before stopping the area; StageGoal records
 * progress, and StageExit leaves for stage select or the boss-stage conversations and then
 * vanishes the manager, whose OnVanish removes all areas and the UI.
 */
using System.Diagnostics;
using System.Drawing;
using umw;
using Collision2D;
using System;

namespace FENNOVEL
{
	internal class StageManagerScene : Scene2D
	{
		/// <summary>
		/// Length of the area fade in updates; StageExit also uses it for its scene transitions.
		/// </summary>
		const int MaxSceneChangeTime = 30;
		public readonly MapData[] mapData;

		/// <summary>
		/// Cloned snapshots taken at each area change and at the goal; GetSavedPlayerData and
		/// GetSavedStageparams return them.
		/// </summary>
		Common.PlayerData SavePlayerData;
		Common.StageParams SaveStageParams;

		public bool TimeAttackMode = false;

		int Time;

		/// <summary>
		/// Advances once per update only in time-attack mode, and is reset to 0 in Initialize.
		/// </summary>
		public uint TimeAttackTime = 0;

		bool IsSceneChange;
		int SceneChangeTimer;

		/// <summary>
		/// Index into ESS that becomes current at the fade midpoint.
		/// </summary>
		int NextSceneID;
		Vector2D NextPlayerPosition;

		public Common.Direction NextDir = Common.Direction.Right;

		public Vector2D PlayerPosition;

		bool StageClear;

		/// <summary>
		/// Counts down once per update after StageGoal; StageExit runs when the value drops below
		/// 0, which is the 231st update (230 - 231 = -1).
		/// </summary>
		int ClearTimer = 230;

		EntityStageScene[] ESS;
		public int CurrentSceneIndex;

		EntityStageScene CurrentScene;

		Actor2DSprite EffectAreaChange1;

		StageUI UI_S;

		public readonly Common.WorldList ThisWorld;		//これ保存用の情報
		public readonly Common.StageList ThisStage;		//これ保存用の情報
		public readonly string StageName;

		public StageManagerScene(string StageName, MapData[] mapData, Common.WorldList W, Common.StageList S, bool timeattack = false) : base(false)
		{
			TimeAttackMode = timeattack;
			System.GC.Collect();
			ThisWorld = W; ThisStage = S;
			this.mapData = mapData;
			this.StageName = StageName;
			VirtualScreen = new RectF(0, 0, Common.GameResolution.X, Common.GameResolution.Y);
			Priority = (int)Common.ScenePriority.StageManager;
		}

		public StageUI GetStageUIScene()
		{
			return UI_S;
		}

		public EntityStageScene GetCurrentStageScene()
		{
			return CurrentScene;
		}

		public void Initialize()
		{
			SaveStageParams = new Common.StageParams();
			SavePlayerData = new Common.PlayerData();

			UI_S = new StageUI(this);
			// Stays hidden until OnUpdated reveals it when Time is 1.
			UI_S.IsShown = false;
			Core.AddScene(UI_S);

			NextDir = Common.Direction.Right;

			EffectAreaChange1 = new Actor2DSprite();
			EffectAreaChange1.Texture = GraphicsManager.CreateTexture("gfx/effect/SceneChangefade.dds");
			EffectAreaChange1.Position = new Vector2D(0, 0);
			EffectAreaChange1.CenterPosition = CenterPosition.LeftTop;
			EffectAreaChange1.IsShown = false;
			EffectAreaChange1.DrawingPriority = (int)Common.DrawingPriority.All_Front;
			AddActor(EffectAreaChange1);

			CurrentSceneIndex = 0;
			// Every area scene is built and added to Core here, but only the current one gets
			// Initialize and Start. mapData must not be empty, because ESS[0] and mapData[0] are
			// read below.
			ESS = new EntityStageScene[mapData.Length];
			for (int i = 0; i < mapData.Length; i++)
			{
				ESS[i] = new EntityStageScene(this, mapData[i], i);
				Core.AddScene(ESS[i]);
			}
			TimeAttackTime = 0;

			CurrentScene = ESS[CurrentSceneIndex];
			CurrentScene.Initialize();
			CurrentScene.Start();

			// Time attack uses the same track in every world, as do the EX and Debug worlds; a
			// world with no case here gets no SetBGM call.
			if (TimeAttackMode)
			{
				Common.BGM.SetBGM("music/lazy.ogg", 15.670666666666666666666666667f, 166.11866666666666666666666667f, true, -1);
			}
			else
			{
				switch (ThisWorld)
				{
					case Common.WorldList.World1:
						if (ThisStage == Common.StageList.StageBoss)
						{
							Common.BGM.SetBGM("music/pick.ogg", 13.01797066014669926650366748f, 97.546811391223155929038281981f, false, -1);
						}
						else
						{
							Common.BGM.SetBGM("music/inline.ogg", 10.101352880521856307687997108f, 108.06120150187733960382555437f, true, -1);
						}
						break;
					case Common.WorldList.World2:
						if (ThisStage == Common.StageList.StageBoss)
						{
							Common.BGM.SetBGM("music/universe.ogg", 9.047f, 119.5230227479919f, false, -1);
						}
						else
						{
							Common.BGM.SetBGM("music/strike.ogg", 32.5f, 176.5f, true, -1);
						}
						break;
					case Common.WorldList.World3:
						if (ThisStage == Common.StageList.StageBoss)
						{
							Common.BGM.SetBGM("music/vanilla.ogg", 22.727272727272727272727272727f, 117.27272727272727272727272727f, false, -1);
						}
						else
						{
							Common.BGM.SetBGM("music/qute.ogg", 22.615384615384615384615384616f, 155.53846153846153846153846154f, true, -1);
						}
						break;
					case Common.WorldList.World4:
						if (ThisStage == Common.StageList.StageBoss)
						{
							Common.BGM.SetBGM("music/knot.ogg", 19.8717948718f, 108.1521625358453201239271542f, false, -1);
						}
						else
						{
							Common.BGM.SetBGM("music/tea.ogg", 13.928333333333332336666666667f, 178.49995096836949214404398345f, true, -1);
						}
						break;
					case Common.WorldList.World5:
						if (ThisStage == Common.StageList.StageBoss)
						{
							Common.BGM.SetBGM("music/xi.ogg", 39.19641255064622360843890785f, 115.56031887054518916513665604f, false, -1);
						}
						else
						{
							Common.BGM.SetBGM("music/witch.ogg", 17.453639801681916375911387932f, 279.272f, true, -1);
						}
						break;
					case Common.WorldList.EX:
					case Common.WorldList.Debug:
						Common.BGM.SetBGM("music/lazy.ogg", 15.670666666666666666666666667f, 166.11866666666666666666666667f, true, -1);
						break;
				}
			}

			// The title comes from the first area's MapData, not from the StageName field; it
			// stays for 60 updates before fading.
			StageNameActor StageName = new StageNameActor(mapData[0].StageName, 60);
			AddActor(StageName);

		}

		public override void OnStart()
		{
			// Time is reset before Initialize, so the reveal at Time == 1 happens on the second
			// update.
			Time = 0;
			Initialize();
		}

		public override void OnUpdating()
		{
			base.OnUpdating();
		}

		public override void OnUpdated()
		{
			// Counted before the clear check, so it keeps rising during the clear countdown;
			// StageGoal has already saved the value by then, so those extra updates are not
			// recorded.
			if (TimeAttackMode)
			{
				TimeAttackTime++;
			}
			if (StageClear)
			{
				if(--ClearTimer < 0)
				{
					StageExit(true);
				}
				return;
			}

			// Time is incremented at the end of each update, so it is 0 on the first update and 1
			// on the second.
			if(Time == 1)
			{
				CurrentScene.IsShown = true;
				UI_S.IsShown = true;
			}

			if (IsSceneChange)
			{
				if (SceneChangeTimer > 0)
				{
					EffectAreaChange1.IsShown = true;
					// The local Time hides the field. Alpha is sin(t * pi) with t = timer / 30: at
					// 30 it is 0, at 15 it is sin(pi / 2) = 1, so the area swap below happens
					// while the screen is fully covered; at 1 it is about 0.1.
					float Time = (float)SceneChangeTimer / MaxSceneChangeTime;
					EffectAreaChange1.Color.A = (float)Math.Sin(Time * Math.PI);
					if (SceneChangeTimer == 15)
					{
						CurrentScene.IsShown = false;
						CurrentSceneIndex = NextSceneID;
						CurrentScene = ESS[CurrentSceneIndex];
						CurrentScene.Initialize();
						// The direction from ChangeCurrentArea is written into the new area's
						// player data after Initialize and before Start.
						CurrentScene.GetPlayerdata().playerDirection = NextDir;
						CurrentScene.Start();
						CurrentScene.IsShown = true;
					}
					// Once the timer reaches 0, the else branch runs on the next update and hides
					// the fade.
					SceneChangeTimer--;
				}
				else
				{
					IsSceneChange = false;
					SceneChangeTimer = 0;
					EffectAreaChange1.IsShown = false;
				}
			}

			// With a debugger attached, NumPad1 clears the stage at once.
			if(Debugger.IsAttached)
			{
				if (Keyborad.GetState(KeyCode.NumPad1) == KeyState.CLICKED)
				{
					StageGoal();
				}
			}

			Time++;
		}

		/// <summary>
		/// Stops the current area and snapshots its data; the actual swap happens later in
		/// OnUpdated, when the timer reaches 15. Calling this again during a fade restarts the
		/// timer at 30.
		/// </summary>
		public void ChangeCurrentArea(int NextSceneID, Vector2D NextPlayerPosition, Common.Direction NextDir)
		{
			CurrentScene.PauseScene();
			CurrentScene.Stop();

			SavePlayerData = (Common.PlayerData)CurrentScene.GetPlayerdata().Clone();
			SaveStageParams = (Common.StageParams)CurrentScene.GetStageparams().Clone();
			PlayerPosition = NextPlayerPosition;
			this.NextPlayerPosition = NextPlayerPosition;
			this.NextSceneID = NextSceneID;

			IsSceneChange = true;
			SceneChangeTimer = MaxSceneChangeTime;
			this.NextDir = NextDir;
		}

		public void RestartThisArea()
		{
			// The UI is halted here and is not resumed by this method.
			GetStageUIScene().IsUpdated = false;
			Common.sceneManager.CreateSceneChanger(CurrentScene, CurrentScene, 60, false, CurrentScene.Initialize);
		}

		/// <summary>
		/// Records progress in the in-memory save data only; writing it to disk happens in
		/// StageExit, or in the World5 ending action for boss stages.
		/// </summary>
		public void StageGoal()
		{
			CurrentScene.PauseScene();
			CurrentScene.Stop();

			SavePlayerData = (Common.PlayerData)CurrentScene.GetPlayerdata().Clone();
			SaveStageParams = (Common.StageParams)CurrentScene.GetStageparams().Clone();

			//ここで保存処理
			Common.CurrentSaveData.SetStageClearFlag((int)ThisWorld + 1, (int)ThisStage + 1, true);

			//アイテム取得状態の保存
			int CI = SaveStageParams.GetCollectItemCount();
			// Keeps the best count and caps it at 30: with 12 saved and 9 collected, 12 stays;
			// with 35 collected, 30 is written.
			int SCsave = Common.CurrentSaveData.GetStageCollectedItems((int)ThisWorld + 1, (int)ThisStage + 1);
			if (SCsave > CI)
			{
				CI = SCsave;
			}
			if(CI > 30)
			{
				CI = 30;
			}
			Common.CurrentSaveData.SetStageCollectItems((int)ThisWorld + 1, (int)ThisStage + 1, CI);

			//タイムアタック
			uint TAsave = Common.CurrentSaveData.GetTimeAttackTime(ThisWorld, ThisStage);
			// A saved 0 counts as no record and is always overwritten. Outside time-attack mode
			// TimeAttackTime stays 0, so that slot keeps reading as empty. In time-attack mode, a
			// saved 5000 is replaced by a run of 4200.
			if(TAsave == 0 || ((TAsave > TimeAttackTime) && TimeAttackMode))
			{
				Common.CurrentSaveData.SetTimeAttackTime(ThisWorld, ThisStage, TimeAttackTime);
			}

			if (ThisStage == Common.StageList.StageBoss)
			{
				Common.BGM.SetBGM("music/stage/fanfareB.ogg", 0f, 10f, true, 0);
			}
			else
			{
				Common.BGM.SetBGM("music/stage/fanfare.ogg", 0f, 10f, true, 0);
			}
			// Set to twice the maximum volume for the fanfare.
			Common.BGM.SetVolume(Option.MaxBGMVolume * 2);
			StageClear = true;

			GetStageUIScene().IsUpdated = false;
		}

		/// <summary>
		/// Save is passed through to ChooseStageScene, but the EX select always receives true. Boss
		/// stages outside time attack go to conversations whose end actions set clear flag 6 for
		/// this world and move on to world select. World3 chains two conversations, and World5
		/// saves and leaves for the ending over 300 updates. Every path ends with BeVanished, which
		/// runs OnVanish.
		/// </summary>
		public void StageExit(bool Save = true)
		{
			if(ThisStage != Common.StageList.StageBoss || TimeAttackMode)
			{
				if (ThisWorld != Common.WorldList.EX)
				{
					// Non-boss exits write the save data to disk before the transition starts.
					SaveDataManager.SaveCurrentSaveData();

					ChooseStageScene stageSelect = new ChooseStageScene(ThisWorld, (int)ThisStage, Save);
					Core.AddScene(stageSelect);
					Common.sceneManager.CreateSceneChanger(this, stageSelect, MaxSceneChangeTime, true);
				}
				else
				{
					SaveDataManager.SaveCurrentSaveData();

					ChooseEXStageScene Choose = new ChooseEXStageScene((int)ThisStage, true);
					Core.AddScene(Choose);
					Common.sceneManager.CreateSceneChanger(this, Choose, MaxSceneChangeTime, true);
				}
			}
			else
			{
				switch (ThisWorld)
				{
					case Common.WorldList.World1:
						ConversationScene cnv = new ConversationScene("conv/1-3.csv");
						cnv.SetEndAction(() =>
						{
							Common.CurrentSaveData.SetStageClearFlag((int)ThisWorld + 1, 6, true);
							ChooseWorldScene cws = new ChooseWorldScene(true);
							Core.AddScene(cws);
							Common.sceneManager.CreateSceneChanger(cnv, cws, 80, true);
						});
						Core.AddScene(cnv);
						Common.sceneManager.CreateSceneChanger(this, cnv, MaxSceneChangeTime, true);
						break;
					case Common.WorldList.World2:
						ConversationScene cnv2 = new ConversationScene("conv/2-2.csv");
						cnv2.SetEndAction(() =>
						{
							Common.CurrentSaveData.SetStageClearFlag((int)ThisWorld + 1, 6, true);
							ChooseWorldScene cws = new ChooseWorldScene(true);
							Core.AddScene(cws);
							Common.sceneManager.CreateSceneChanger(cnv2, cws, 80, true);
						});
						Core.AddScene(cnv2);
						Common.sceneManager.CreateSceneChanger(this, cnv2, MaxSceneChangeTime, true);
						break;
					case Common.WorldList.World3:
						ConversationScene cnv3 = new ConversationScene("conv/3-2.csv");
						cnv3.SetEndAction(() =>
						{
							ConversationScene cnv3_3 = new ConversationScene("conv/3-3.csv");
							cnv3_3.SetEndAction(() =>
							{
								Common.CurrentSaveData.SetStageClearFlag((int)ThisWorld + 1, 6, true);
								ChooseWorldScene cws = new ChooseWorldScene(true);
								Core.AddScene(cws);
								Common.sceneManager.CreateSceneChanger(cnv3_3, cws, 80, true);
							});
							Core.AddScene(cnv3_3);
							Common.sceneManager.CreateSceneChanger(cnv3, cnv3_3, MaxSceneChangeTime, true);
						});
						Core.AddScene(cnv3);
						Common.sceneManager.CreateSceneChanger(this, cnv3, MaxSceneChangeTime, true);
						break;
					case Common.WorldList.World4:
						ConversationScene cnv4 = new ConversationScene("conv/4-2.csv");
						cnv4.SetEndAction(() =>
						{
							Common.CurrentSaveData.SetStageClearFlag((int)ThisWorld + 1, 6, true);
							ChooseWorldScene cws = new ChooseWorldScene(true);
							Core.AddScene(cws);
							Common.sceneManager.CreateSceneChanger(cnv4, cws, 80, true);
						});
						Core.AddScene(cnv4);
						Common.sceneManager.CreateSceneChanger(this, cnv4, MaxSceneChangeTime, true);
						break;
					case Common.WorldList.World5:
						ConversationScene cnv5 = new ConversationScene("conv/5-2.csv");
						cnv5.SetEndAction(() =>
						{
							Common.CurrentSaveData.SetStageClearFlag((int)ThisWorld + 1, 6, true);
							SaveDataManager.SaveCurrentSaveData();

							Ending ending = new Ending();
							Core.AddScene(ending);
							Common.sceneManager.CreateSceneChanger(cnv5, ending, 300, true);
						});
						Core.AddScene(cnv5);
						Common.sceneManager.CreateSceneChanger(this, cnv5, MaxSceneChangeTime, true);
						break;
				}
			}
			BeVanished();
		}

		public Common.PlayerData GetSavedPlayerData()
		{
			return SavePlayerData;
		}

		public Common.StageParams GetSavedStageparams()
		{
			return SaveStageParams;
		}

		public Common.PlayerData GetCurrentScenePlayerData()
		{
			return CurrentScene.GetPlayerdata();
		}

		public Common.StageParams GetCurrentStageParams()
		{
			return CurrentScene.GetStageparams();
		}

		/// <summary>
		/// Halts the area, the UI and the manager itself and stops the music; the GameOver scene
		/// later calls StageExit(false).
		/// </summary>
		public void GameOver()
		{
			CurrentScene.IsUpdated = false;
			UI_S.IsUpdated = false;
			Common.BGM.Clear();
			IsUpdated = false;
			Core.AddScene(new GameOver(this));
		}

		public override void OnVanish()
		{
			// Entries are checked for null, but ESS itself is read without a check, so this relies
			// on Initialize having run.
			for (int i = 0; i < ESS.Length; i++)
			{
				if (ESS[i] != null)
				{
					ESS[i].BeVanished();
				}
			}
			if (UI_S != null)
			{
				UI_S.BeVanished();
			}
			base.OnVanish();
			System.GC.Collect();
		}
	}

	/// <summary>
	/// Shows the stage name in the large font and keeps it up until the actor's Time passes
	/// VisibleTimer. After that, 0.01 is taken off alpha each update, so an alpha of 1 fades out in
	/// about 100 updates, and then the actor vanishes.
	/// </summary>
	public class StageNameActor : Actor2DText
	{
		int VisibleTimer;

		public StageNameActor(string text, int VisibleTimer)
		{
			Text = text;
			this.VisibleTimer = VisibleTimer;
			this.Position = new Vector2D(320, 210);
		}

		public override void OnStart()
		{
			this.Font = Common.Uzura_Big;
		}

		public override void OnUpdate()
		{
			if (Time > VisibleTimer)
			{
				if (Color.A > 0)
				{
					Color.A -= 0.01f;
				}
				else
				{
					BeVanished();
				}
			}
		}
	}
}
