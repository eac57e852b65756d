/*
 * Holds a stage's physics bodies together with a collision Manager and steps them in three passes
 * on each Calculate call. Bodies are registered with AddCollisionObject and released either one at
 * a time by DeleteObject or all together by Release.
 */
using System.Collections.Generic;
using System.Linq;
using Collision2D;
using umw;

namespace FENNOVEL
{
    class World
    {
        public Manager manager;
        //オブジェクト
        private List<Body> Bodys;

        //重力
        Vector2D Gravity;

        //敵が設置できる上の壁
        public Vector2D Upper;

        public Vector2D Lower;

        public World(float SideLength, byte LayerCount, Vector2D Upper, Vector2D Lower)
        {
            manager = new Manager(0, 0, SideLength, LayerCount);
            Bodys = new List<Body>();
            Gravity = new Vector2D();
            this.Upper = Upper;
            this.Lower = Lower;
        }

        public void SetGravity(Vector2D gravity)
        {
            this.Gravity = gravity;
        }

        public Vector2D GetGravity()
        {
            return Gravity;
        }

        public void AddCollisionObject(Body body)
        {
            Bodys.Add(body);
        }

        public void DeleteObject(Body body)
        {
            Bodys.Remove(body);
            body.Release();
        }

        /// <summary>
        /// 物体の速さ計算と、特殊な物体には物理を作用させる
        /// </summary>
        public void Calculate()
        {
            //速さ計算
            foreach (var body in Bodys)
            {
                // Every body moves before the manager resolves collisions, and collision responses
                // are applied only after that.
                body.MoveCalculation();
            }

            //衝突計算
            manager.Calculation(false);

            //衝突時の物理をオブジェクトに適用させる
            foreach (var body in Bodys)
            {
                body.CollisionCalculation();
            }
        }

        public Body[] GetBodyArray()
        {
            return Bodys.ToArray();
        }

        public void Release()
        {
            foreach (var body in Bodys)
            {
                body.Release();
            }

            // The bodies are released before the manager is disposed.
            manager.Dispose();
        }
    }
}
