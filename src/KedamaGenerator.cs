/*
 * Spawns EnemyKedama actors at the generator's start position and hands at most one living child
 * to the player at a time through CatchActor.
 */
using umw;

namespace FENNOVEL
{
    class KedamaGenerator : EnemyGeneratorSuper
    {
        bool turn;

        public KedamaGenerator(Vector2D InitPos,bool Turn=false)
        {
            this.turn = Turn;
            InitPosition = InitPos;
            actorType = Common.ActorType.Enemy;
            ActorName = "KedamaGenerator";

             GraphicsManager.CreateTexture("gfx/enemy/Kedama/Kedama.dds");
             new EnemyKedama(Position, true);
        }

        /// <summary>
        /// Creates an EnemyKedama off screen at (-100, -100) and vanishes it at once, so nothing of
        /// it stays in play.
        /// </summary>
        protected override void InitGen()
        {
            EnemyKedama ek = new EnemyKedama(new Vector2D(-100, -100), false);

            ek.BeVanished();
        }
        public override BodyActor2D GenerateEnemy()
        {
            
            EnemyKedama ek = new EnemyKedama(this.InitPosition, this.turn);

               Scene.AddActor(ek);
              

            // GenerateTimer restarts at zero for each spawn.
            GenerateTimer = 0;

            return ek;
            
        }

        /// <summary>
        /// Spawns only while no child is alive. The first call sets ChildIsAlive, then creates and
        /// adds a Kedama, and returns whatever the child's own CatchActor returns. Later calls
        /// return null until ChildIsAlive is cleared.
        /// </summary>
        public override BodyActor2D CatchActor()
        {
            if (!ChildIsAlive)
            {
                ChildIsAlive = true;

                Child = GenerateEnemy();
                return Child.CatchActor();
            }else
            {
                return null;
            }
            
        }
    }
}
