/*
 * Spawner for one flying kedama at a time. Each spawned enemy starts at the generator's initial
 * position, aims at the stored target, and is added to the scene. A new one is made only after the
 * previous child is no longer marked alive.
 */
using umw;
using Collision2D;

namespace FENNOVEL
{
    class KedamaFlyingGenerator : EnemyGeneratorSuper
    {
        Vector2D Target;
        public KedamaFlyingGenerator(Vector2D InitPos, Vector2D Tar)
        {
            Target = Tar;
            InitPosition = InitPos;
            actorType = Common.ActorType.Enemy;
            ActorName = "KedamaGenerator";
            EnemyKedamaFlying sample = new EnemyKedamaFlying(Position, Position);
        }
        public override BodyActor2D GenerateEnemy()
        {
            EnemyKedamaFlying child = new EnemyKedamaFlying(InitPosition, Target);
            this.Scene.AddActor(child);
            // Restarts the generator's spawn timer on every spawn.
            GenerateTimer = 0; //リセット
            return child;
        }
        /// <summary>
        /// Spawns only when ChildIsAlive is false. It sets that flag first and returns the new
        /// child's own CatchActor result. While a child is alive it returns null.
        /// </summary>
        public override BodyActor2D CatchActor()
        {
            if(!ChildIsAlive)
            {
                ChildIsAlive = true;
                Child = GenerateEnemy();
                return Child.CatchActor();

            }
            return null;
        }
    }
}
