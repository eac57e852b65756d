/*
 * Point-mass motion for an actor bound to a collision shape: the position lives in the shape's
 * PosX/PosY, while velocity and forces live here. Each frame MoveCalculation folds the constant
 * force and world gravity into a one-frame Force, adds it to Velocity, moves the shape, then
 * clears Force. CollisionCalculation runs afterwards: it asks the world's manager what the shape
 * touches and forwards the result to the attached actor.
 */
using System.Linq;


using Collision2D;
using umw;

namespace FENNOVEL
{
    class Body
    {
        protected CollisionObject Shape;

        protected World world;
        protected Vector2D Velocity;
        protected Vector2D Force;
        protected Vector2D ConstantForce;
        private bool EffectedByGravity = true;
        protected BodyActor2D Actor;

        public bool IsFixed = false;

        public Body(CollisionObject Shape, World world)
        {
            Velocity = new Vector2D(0, 0);
            this.Shape = Shape;
            // Pointing UserData back here lets a collision result be mapped from a shape to its
            // Body.
            Shape.UserData = this;
            this.world = world;
            world.AddCollisionObject(this);
            ConstantForce = new Vector2D(0, 0);
        }

        public void SetActor(BodyActor2D act)
        {
            Actor = act;
        }

        public BodyActor2D GetActor()
        {
            return Actor;
        }

        /// <summary>
        /// 削除
        /// </summary>
        public void Release()
        {
            Shape.Release();
        }



        /// <summary>
        /// OnUpdateの中で毎フレーム
        /// </summary>
        public virtual void MoveCalculation()
        {
            // A fixed body returns before Force is cleared, so impulses applied while it is fixed
            // stay pending until it is released.
            if (IsFixed) { return; }
            Force += ConstantForce;
            if (EffectedByGravity)
            {
                Force += world.GetGravity();
            }

            Velocity += Force;

            Move();

            Force = new Vector2D(0, 0);
        }

        public virtual void Move()
        {
            // This runs before Force is cleared, so the step is Velocity plus this frame's Force;
            // e.g. from rest with only gravity (0,1), Velocity becomes (0,1) and the position
            // moves by (0,2).
            SetPosition(GetPosition()
                + Velocity + Force);
        }


        /// <summary>
        /// OnUpdateの中で毎フレーム(MoveCalculation後)
        /// </summary>
        public virtual void CollisionCalculation()
        {
            CollisionObject[] cols = Extension_Collision.GetCollisions(world.manager, Shape);

            if(Actor!=null)
            {
                // A null result means no contact and goes to NoCollision; without an actor nothing
                // is reported at all.
                if(cols!=null)
                {
                    Actor.Collision(cols.ToArray());

                }
                else
                {
                    Actor.NoCollision();
                }
            }
        }





        public void ApplyImpulseForce(Vector2D Force)
        {
            this.Force += Force;
        }

        public void ApplyConstantForce(Vector2D Force)
        {
            // This replaces rather than adds: the last call wins, and the force is reapplied every
            // frame until cleared.
            ConstantForce = Force;
        }

        public void ConstantForceZero()
        {
            ConstantForce = new Vector2D(0, 0);
        }

        public void SetVelocityZero()
        {
            Velocity = new Vector2D(0, 0);
        }

        public void SetVelocity(Vector2D Velocity)
        {
            this.Velocity = Velocity;
        }

        public Vector2D GetVelocity()
        {
            return Velocity;
        }


        public Vector2D GetPosition()
        {
            return new Vector2D(Shape.PosX, Shape.PosY);
        }

        public void SetPosition(Vector2D NewPosition)
        {
            Shape.PosX = NewPosition.X;
            Shape.PosY = NewPosition.Y;
        }

        public CollisionObject GetShape()
        {
            return Shape;
        }

        public void EnableGravityEffect(bool Enable)
        {
            EffectedByGravity = Enable;
        }



    }
}
