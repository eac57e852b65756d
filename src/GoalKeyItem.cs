/*
 * Places a floating goal key in a stage room. The key bobs around its start point and is picked up
 * when the player comes within 32 pixels. On pickup it reports to the stage parameters and plays
 * either a normal or a completion sound and effect, depending on the goal-key flag those
 * parameters return. A UI_Arrow in the stage UI scene is enabled while the key is active. Whether
 * the key was taken carries across room changes through OldActive, which ExitRoom saves and
 * EnterRoom restores.
 */
using System;
using Collision2D;
using umw;


namespace FENNOVEL
{
    class GoalKeyItem : BaseActor2D
    {
        EntityStageScene entityStageScene;
        bool isActive;
        /// <summary>
        /// Copy of isActive kept while outside the room; both start true, so the key is present on
        /// first entry.
        /// </summary>
        bool OldActive;

        StaticSound Get;
        StaticSound Complete;
        EffectActor EffectGet;
        EffectActor EffectComp;

        UI_Arrow Arrow;

        public GoalKeyItem(Vector2D Pos, EntityStageScene ESS)
        {
            entityStageScene = ESS;
            InitPosition = Pos;
            Position = InitPosition;
            DrawingPriority = (int)Common.DrawingPriority.Item;
            actorType = Common.ActorType.Item;
            ActorName = "KeyItem";

            OldActive = true;
            isActive = true;
        }
        public override void EnterRoom()
        {
            // Uses Arrow, which OnStart creates, so the arrow is enabled only for a key that has
            // not yet been taken.
            isActive = OldActive;
            if(isActive)
            {
                Arrow.IsEnable = true;
            }
            else
            {
                Arrow.IsEnable = false;
            }
        }
        public override void ExitRoom()
        {
            OldActive = isActive;
        }

        public override void OnStart()
        {
            Texture = GraphicsManager.CreateTexture("gfx/item/GoalKey.dds");
            Angle = 30;
            Get = SoundManager.CreateStaticSound("se/item/GoalKeyItem/GetGoalKey.wav", 2, Option.MaxSEVolume, false);
            Complete = SoundManager.CreateStaticSound("se/item/GoalKeyItem/GoalKeyComplete.wav", 1, Option.MaxSEVolume, false);
            EffectGet = new EffectActor("effect/GetkeyItem1.efk");
            EffectGet.SetSize(new Vector2D(2f, 2f));
            Scene.AddActor(EffectGet);
            EffectComp = new EffectActor("effect/GetkeyItem2.efk");
            EffectComp.SetSize(new Vector2D(2f, 2f));
            Scene.AddActor(EffectComp);

            Arrow = new UI_Arrow(this, GraphicsManager.CreateTexture("gfx/item/GoalKey.dds"), false);
            // The arrow is added to the stage UI scene, not this scene, and starts hidden until
            // EnterRoom enables it.
            entityStageScene.ParentStageManager.GetStageUIScene().AddActor(Arrow);
            Arrow.GetIcon().Scale = new Vector2D(0.7f, 0.7f);
            Arrow.IsEnable = false;
        }
        public override void OnUpdate()
        {
            if(isActive)
            {
                Vector2D Move;
                // X and Y use different periods, 77 and 133 time units, so the key drifts in a
                // 3-pixel loop whose shape shifts from cycle to cycle.
                Move.X = InitPosition.X + 3 * (float)(Math.Cos((Time % 77) / 77f * 2 * Math.PI));
                Move.Y = InitPosition.Y + 3 * (float)(Math.Sin((Time % 133) / 133f * 2 * Math.PI));
                Position = Move;
                IsShown = true;
                if ((entityStageScene.player.Position - Position).Length() < 32)
                {
                    isActive = false;
                    IsShown = false;

                    // The pickup is counted first, so the flag read next already includes this
                    // key; when it is set, the completion sound and effect play instead.
                    entityStageScene.GetStageparams().GetKeyItem();
                    if(!entityStageScene.GetStageparams().GetGoalKeyFlag())
                    {
                        Get.Play();
                        EffectGet.Play(Position);
                    }
                    else
                    {
                        Complete.Play();
                        EffectComp.Play(Position);
                    }
                    Arrow.IsEnable = false;
                }
            }
            else
            {
                IsShown = false;
            }
        }
    }
}
