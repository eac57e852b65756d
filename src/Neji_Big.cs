/*
 * Large collectible that hovers near its spawn point and, when the player comes within 32 pixels,
 * adds to the stage collection count, plays a sound and effect, and sends a UI icon toward the
 * counter. Its collected state lives in isActive and survives room changes through OldActive.
 */
using System;
using umw;
using Collision2D;

namespace FENNOVEL
{
    class Neji_Big : BaseActor2D
    {
        EntityStageScene entityStageScene;
        bool isActive;
        bool OldActive;
        StaticSound Get;
        StaticSound Complete;
        EffectActor EffectGet;
        EffectActor EffectComp;
        public Neji_Big(Vector2D Pos, EntityStageScene ESS)
        {
            entityStageScene = ESS;
            InitPosition = Pos;
            Position = InitPosition;
            this.DrawingPriority = (int)Common.DrawingPriority.Item;
            this.actorType = Common.ActorType.Item;
            ActorName = "Neji big";

            // Both flags start true; ExitRoom saves isActive into OldActive and EnterRoom restores
            // it, so an item taken before leaving stays gone after returning.
            OldActive = true;
            isActive = true;
        }

        public override void EnterRoom()
        {
            this.isActive = OldActive;
        }

        public override void ExitRoom()
        {
            OldActive = isActive;
        }

        public override void OnStart()
        {
            this.Texture = GraphicsManager.CreateTexture("gfx/item/neji.dds");
            this.Src = (Common.CutTexture(0, 0, 32, 32));
            Get = SoundManager.CreateStaticSound("se/item/CollectionItem/big.wav", 10, Option.MaxSEVolume);
            Complete = SoundManager.CreateStaticSound("se/item/CollectionItem/comp.wav", 1, Option.MaxSEVolume);
            EffectGet = new EffectActor("effect/big.efk");
            EffectGet.SetSize(new Vector2D(1, 1));
            this.Scene.AddActor(EffectGet);
            EffectComp = new EffectActor("effect/comp.efk");
            EffectComp.SetSize(new Vector2D(3, 3));
            this.Scene.AddActor(EffectComp);
        }
        public override void OnUpdate()
        {
            if (isActive)
            {
                Vector2D pos = new Vector2D();
                // Hovers 1.5 pixels around InitPosition with different periods on each axis (88
                // ticks on X, 113 on Y), so the path slowly changes instead of tracing a fixed
                // circle.
                pos.X = InitPosition.X + 1.5f * (float)Math.Cos((this.Time % 88) / 88f * 2 * (float)Math.PI);
                pos.Y = InitPosition.Y + 1.5f * (float)Math.Sin((this.Time % 113) / 113f * 2 * (float)Math.PI);
                this.Position = pos;
                IsShown = true;

                // Pickup uses the distance between centres, not the collision system; once
                // collected, isActive stays false and the item only hides itself.
                if ((entityStageScene.player.Position - this.Position).Length() < 32)
                {
                    isActive = false;
                    IsShown = false;
                    // Adds 5 to CollectItems, then picks the completion sound and effect when
                    // GetCollectItemCount reports 30 or more, the regular ones otherwise.
                    entityStageScene.GetStageparams().CollectItems += 5;
					if (entityStageScene.GetStageparams().GetCollectItemCount() < 30)
					{
						EffectGet.Play(Position,false);
						Get.Play();
					}
					else
					{
						Complete.Play();
						EffectComp.Play(Position,false);
					}
                    // Converts the world position to screen space with the camera at screen
                    // centre: X becomes half width + (item.X - camera.X), Y becomes half height +
                    // (item.Y - camera.Y); the UI mover starts there and heads to (260, 455).
                    Vector2D relpos = ((EntityStageScene)Scene).GetCamera().Position - this.Position;
                    relpos.X += Common.GameResolution.X * 0.5f;
                    relpos.X = Common.GameResolution.X - relpos.X;
                    relpos.Y = (Common.GameResolution.Y * 0.5f) - relpos.Y;
                    UI_CollectionItemMover uii = new UI_CollectionItemMover(
                            relpos,
                            new Vector2D(260, 455),
                            ((EntityStageScene)Scene).ParentStageManager, true);


                    ((EntityStageScene)Scene).ParentStageManager.GetStageUIScene().AddActor(uii);

                }
            }
            else
            {
                IsShown = false;
            }
        }
    }
}
