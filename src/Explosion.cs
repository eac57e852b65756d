/*
 * Invisible damage area that plays an explosion effect and an optional sound at a point and hits
 * whatever it overlaps. The constructor fixes the position and loads the sound. OnStart adds the
 * effect actor, builds a gravity-free 42x42 body and starts playback. OnUpdate damages each
 * collided object and removes the actor once the effect ends or Time equals 1. Entering a room
 * removes it at once.
 */
using umw;
using Collision2D;

namespace FENNOVEL
{
    //誘爆用
    class Explosion : BodyActor2D
    {
        private EffectActor exp;

        private bool SoundPlay;
        private StaticSound SE;
        
        public Explosion(Vector2D pos, bool SoundPlay = true)
        {
            this.SoundPlay = SoundPlay;
            InitPosition = pos;
            Position = InitPosition;
            actorType = Common.ActorType.Explosion;
            ActorName = "Explosion";
            DrawingPriority = (int)Common.DrawingPriority.Effect_Front;
            // The sound is loaded even when SoundPlay is false; only its playback is skipped.
            SE = SoundManager.CreateStaticSound("se/explosion/explosion.wav", 60, Option.MaxSEVolume * 0.8f);
        }

        public override void EnterRoom()
        {
            BeVanished();
        }

        public override void OnStart()
        {
            exp = new EffectActor("effect/Explosion.efk");
            IsShown = false;

            Scene.AddActor(exp);

            world = GetScene().GetWorld();

            ObjectRectangle rect = world.manager.CreateRectangle(42, 42, (ushort)Common.CollisionBits.Explosion, 91);//空中投げされるので、特殊な条件になる
            rect.PosX = Position.X;
            rect.PosY = Position.Y;
            rect.IsHit = true;
            body = new Body(rect, world);
            body.EnableGravityEffect(false);

            body.SetActor(this);

            exp.Play(Position,true);

            if (SoundPlay)
            {
                SE.Play(false);
            }

        }

        /// <summary>
        /// フレームごとに実行される関数.
        /// </summary>
        public override void OnUpdate()
        {
            // No return follows BeVanished, so the damage loop below still runs on the update that
            // removes the explosion, passing the explosion itself as the source.
            if(exp == null || !exp.IsAlive || Time == 1)
            {
                BeVanished();
            }
            foreach(var obj in CollisionObjectList)
            {
                Expand.GetBodyActor2D(obj).Damage(this);
            }
        }
    } 
}
