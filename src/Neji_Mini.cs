/*
 * Collectible item that bobs around its placement point and is picked up when the player comes
 * within 32 units. A pickup raises the stage's collected count and plays either a normal or a
 * completion sound and effect. It also converts the item's world position to screen coordinates
 * and spawns a UI mover that flies from there toward a fixed point in the stage UI scene. The
 * active flag is saved on room exit and restored on entry, so a collected item stays gone.
 */
using System;

using umw;

namespace FENNOVEL
{
    class Neji_Mini : BaseActor2D
    {
        EntityStageScene entityStageScene;

        bool isActive;
        bool OldActive;
        StaticSound Get;
        StaticSound Complete;

        EffectActor EffectGet;
        EffectActor EffectComp;

        /// <summary>
        /// When set, the item is collected on its first active update and then removed, and it is
        /// removed at once on any later room entry.
        /// </summary>
        bool InstantGet;

        //アイテムが設置される座標
        public Neji_Mini(Vector2D Pos, EntityStageScene ESS, bool InstantGet = false)
        {
            entityStageScene = ESS;
            InitPosition = Pos;
            Position = InitPosition;
            DrawingPriority = (int)Common.DrawingPriority.Item;
            actorType = Common.ActorType.Item;
            ActorName = "Neji mini";
            this.InstantGet = InstantGet;
            OldActive = true;
            isActive = true;

            Texture = GraphicsManager.CreateTexture("gfx/item/neji.dds");

            Get = SoundManager.CreateStaticSound("se/item/CollectionItem/mini.wav", 10, Option.MaxSEVolume, false);

            Complete = SoundManager.CreateStaticSound("se/item/CollectionItem/comp.wav", 1, Option.MaxSEVolume, false);

            EffectGet = new EffectActor("effect/mini.efk");
            EffectGet.SetSize(new Vector2D(1, 1));

            EffectComp = new EffectActor("effect/comp.efk");
            EffectComp.SetSize(new Vector2D(3, 3));

        }
        public override void EnterRoom()
        {
            if(InstantGet)
            {
                BeVanished();
            }
            isActive = OldActive;
        }

        public override void ExitRoom()
        {
            OldActive = isActive;
        }


        public override void OnStart()
        {
            Src = Common.CutTexture(1, 0, 32, 32);
            Scene.AddActor(EffectGet);
            Scene.AddActor(EffectComp);
        }

        public override void OnUpdate()
        {

            if (isActive)
            {
                //動き
                Vector2D Basepos = new Vector2D();
                // X and Y use separate periods of 88 and 113 frames for a one-unit wobble, so the
                // combined pattern repeats only every 9944 frames.
                Basepos.X = InitPosition.X + (1 * (float)Math.Cos(((Time % 88) / 88.0f) * (Math.PI * 2)));
                Basepos.Y = InitPosition.Y + (1 * (float)Math.Sin(((Time % 113) / 113.0f) * (Math.PI * 2)));
                Position = Basepos;

                IsShown = true;


                if ((entityStageScene.player.Position - Position).Length() < 32|| InstantGet)
                {
                    isActive = false;
                    IsShown =false;
                    entityStageScene.GetStageparams().CollectItems++;

                    // Below 30 the normal pickup plays; at 30 or more the completion sound and
                    // effect play instead.
                    if (entityStageScene.GetStageparams().GetCollectItemCount() < 30)
                    {
                        Get.Play(false);
                        EffectGet.Play(Position, false);
                    }
                    else
                    {
                        Complete.Play(false);
                        EffectComp.Play(Position, false);
                    }

                    Vector2D cam = ((EntityStageScene)Scene).GetCamera().Position - Position;
                    cam.X += Common.GameResolution.X/2.0f;
                    cam.X = Common.GameResolution.X - cam.X;
                    // The net result is Position minus the camera plus half the resolution on each
                    // axis, i.e. screen coordinates with the camera at the centre; e.g. an item
                    // 100 right of the camera lands at half the width plus 100.
                    cam.Y = Common.GameResolution.Y / 2.0f - cam.Y;
                    UI_CollectionItemMover e = new UI_CollectionItemMover(
                        cam, new Vector2D(260, 455), ((EntityStageScene)Scene).ParentStageManager, false);
                    ((EntityStageScene)Scene).ParentStageManager.GetStageUIScene().AddActor(e);
                }
                if (InstantGet)
                {
                    BeVanished();
                }
            }
            else
            {
                IsShown = false;
            }
        }
    }
}
