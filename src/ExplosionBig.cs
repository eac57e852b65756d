/*
 * Spawns a ring of Explosion actors around Position, then removes itself; it is hidden and has no
 * image of its own. Whenever Time is a multiple of 10, it places a pair of explosions at opposite
 * points 45 units from the centre, at angle angleStep*count. The first burst also adds one at the
 * centre. With count falling from 5, five bursts produce eleven explosions, and the sound repeats
 * whenever Time is a multiple of 8.
 */
namespace FENNOVEL
{
    using System;
    using umw;

    class ExplosionBig : BaseActor2D
    {
        Random rnd;
        int count;
        StaticSound SE;
        public ExplosionBig(Vector2D Pos)
        {
            this.InitPosition = Pos;
            this.Position = Pos;
            this.actorType = Common.ActorType.Explosion;
            this.ActorName = "Explosion";
            this.DrawingPriority = (int)Common.DrawingPriority.Effect_Front;
            this.IsShown = false;
            rnd = new Random();
            count = 5;
            SE = SoundManager.CreateStaticSound("se/explosion/explosion.wav", 60, Option.MaxSEVolume, false);
        }

        public override void EnterRoom()
        {
            BeVanished();
        }
        public override void OnUpdate()
        {

            if (Time % 8 == 0)
            {
                SE.Play();
            }
            if (Time % 10 == 0)
            {
                float radius = 45;
                float angleStep = 1.0821042f;
                float x1 = radius * (float)Math.Cos(angleStep * count);
                float y1 = radius * (float)Math.Sin(angleStep * count);
                if (count == 5)
                {
                    this.Scene.AddActor(new Explosion(Position, false));
                }
                // The angle is computed before the decrement, so the bursts use counts 5 down to
                // 1. Reaching 0 triggers BeVanished in the same update.
                count--;
                Explosion Ex = new Explosion(Position + new Vector2D(x1, y1), false);
                this.Scene.AddActor(Ex);
                Ex = new Explosion(Position + new Vector2D(-x1, -y1), false);
                this.Scene.AddActor(Ex);
            }
            if (count == 0)
            {
                BeVanished();
            }
        }
    }
}
