/*
 * An enemy projectile that flies at a fixed velocity, hurts the player on contact, and disappears
 * when it touches a rigid object, the player or a room change. The constructor only stores start
 * data and loads assets. OnStart builds a gravity-free collision body in the stage's world. Each
 * OnUpdate checks rigid-object contact first, then the player, and only then copies the body's
 * position back to the actor.
 */
using System.Linq;

namespace FENNOVEL {
    class CarrotBullet : BodyActor2D {
        umw.Vector2D InitVel;
        umw.StaticSound SE;

        public CarrotBullet(umw.Vector2D InitPos, umw.Vector2D Vel) {
            SE = umw.SoundManager.CreateStaticSound("se/enemy/Impact2.wav", 10, Option.MaxSEVolume);
            this.Texture = umw.GraphicsManager.CreateTexture("gfx/enemy/CarrotBullet.dds");
            SetInitData(Common.DrawingPriority.Enemy, Common.ActorType.Enemy, "CarrotBullet");
            InitVel = Vel;
            InitPosition = InitPos;
            Scale = new umw.Vector2D(1.5f, 1.5f);
        }

        public override void OnStart() {
            Position = InitPosition;
            world = ((EntityStageScene)Scene).GetWorld();
            // The rectangle is placed at the start position before the Body wraps it, so the first
            // physics step begins where the sprite is drawn.
            Collision2D.ObjectRectangle HitRect = world.manager.CreateRectangle(5, 5, 2, 16);
            HitRect.PosX = Position.X;
            HitRect.PosY = Position.Y;
            HitRect.IsHit = true;
            body = new Body(HitRect, world);
            body.EnableGravityEffect(false);
            body.SetActor(this);
            // Keeps the shape's own type group and group but swaps in the rigid-object collision
            // bit for this actor's hit attribute.
            HitAttribute = new Collision2D.ObjectAttribute(body.GetShape().GetAttribute().TypeGroup, (ushort)Common.CollisionBits.RigidObject, Collision2D.Team.ALL, Collision2D.Team.ALL, body.GetShape().Group);
            body.SetVelocity(InitVel);
            // The sprite's angle is the velocity direction minus 90 degrees. InitVel never
            // changes, so OnUpdate recomputes the same angle each frame.
            Angle = Expand.Rad2Deg(Expand.GetRadAngle(InitVel)) - 90.0f;
        }

        public override void OnUpdate() {
            // Wall contact is tested before the player. A bullet touching both in one frame plays
            // the impact sound and deals no damage.
            if (CollisionObjectList.Length > 0) {
                BeVanished();
                SE.Play(false);
                return;
            } 
            if (CheckPlayerHit()) {
                GetPlayer().Damage(this);
                BeVanished();
                return;
            }
            Position = body.GetPosition();
            Angle = Expand.Rad2Deg(Expand.GetRadAngle(InitVel)) - 90.0f;
        }
        public override void EnterRoom() {
            BeVanished();
        }

        public bool CheckPlayerHit() {
            Collision2D.ObjectAttribute HitAttribute = new Collision2D.ObjectAttribute(body.GetShape().GetAttribute().TypeGroup, (ushort)Common.CollisionBits.Player,
           Collision2D.Team.ALL, Collision2D.Team.ALL, body.GetShape().Group);
            // Probes a 5x5 rectangle at the position the bullet reaches after one more velocity
            // step, so the player is caught one frame early.
            Collision2D.CollisionObject[] col = GetHitRectangleObjects(Position + body.GetVelocity(), new umw.Vector2D(5, 5), HitAttribute, body.GetShape(), true);
            foreach (Collision2D.CollisionObject i in col) {
                // Any non-null entry counts as a hit. An empty array, or one holding only nulls,
                // gives false.
                if (i != null) return true;
            }
            return false;
        }
    }
}
