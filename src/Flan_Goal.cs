/*
 * Goal marker that ends the stage once the player comes within 10 units of it; the check repeats
 * every update, so StageGoal is called on each frame the player stays in range.
 */
using umw;
using Collision2D;


namespace FENNOVEL
{
    class Flan_Goal : BaseActor2D
    {
        public Flan_Goal(Vector2D SetPos)
        {
            Position = SetPos;

            Texture = GraphicsManager.CreateTexture("gfx/Objects/Light.dds");
            SetInitData(Common.DrawingPriority.Gimmick_Back, Common.ActorType.MoveArea, "FlanGoal");
        }

        public override void OnUpdate()
        {

            Player pl = ((EntityStageScene)Scene).player;

            if (Expand.LengthLessThanValue(pl.Position, Position, 10.0f))
            {
                ((EntityStageScene)Scene).StageGoal();

            }
        }
    }
}
