/*
 * Stage actor backed by physics. It holds a Body in the scene's World, flags for floor, roof,
 * carrying and flight, and virtual hooks that subclasses override for collision, carrying,
 * throwing, stepping and damage. Rectangle queries go through world.manager, drop excluded shapes,
 * and can queue their area into DebugDrawRectangles; OnDraw paints these in red and then empties
 * the list every frame. GetObjectListOnThisActor walks GetObjectOnThisActor overrides recursively
 * to gather everything riding on the actor. On vanish, the body leaves the world and a carried
 * actor makes the player drop it.
 */
using System;
using System.Collections.Generic;
using umw;

using Collision2D;

namespace FENNOVEL
{
    class BodyActor2D : BaseActor2D
    {
        /// <summary>
        /// Starts as an empty array rather than null, so it can be iterated before any collision is
        /// reported. NoCollision and DeleteCollisionObjectList reset it the same way.
        /// </summary>
        protected CollisionObject[] CollisionObjectList = new CollisionObject[0];
        protected Body body;
        protected World world;
        /// <summary>足元に地面があるか</summary>
        protected bool OnFloor = false;
        /// <summary>天井に地面があるか</summary>
        protected bool OnRoof = false;
        /// <summary>持ち上げられるか</summary>
        protected bool CanTake = false;
        /// <summary>持ち上げられている</summary>
        public bool IsTaking = false;
        /// <summary>宙に浮いているか</summary>
        protected bool IsFlying = false;
        /// <summary>宙に浮いているタイマー</summary>
        protected int FlyingTimer = 0;
        /// <summary>このオブジェクトの接触判定にかかったオブジェクトのリスト</summary>
        public HashSet<BodyActor2D> HitObjects;
        ///<summary>接触判定を行わないオブジェクトのリストを持たせる</summary>
        public bool HaveIgnoreList;
        /// <summary>プレイヤー操作による、向き矯正</summary>
        public bool FixRightLeftPosition=false;
        /// <summary>動く床に乗れるか</summary>
        public bool OnMovingFloor = false;
        /// <summary>自身の接触判定</summary>
        public ObjectAttribute HitAttribute;
        /// <summary>プレイヤーの天井衝突を反射させるか</summary>
        public bool ReflectTouchToPlayerRoof;
        /// <summary>デバッグ描画するか</summary>
        public bool DebugDrawing = false;
        /// <summary>
        /// Value reported by CanPlayerControlTActorInTaking; it stays true unless a subclass
        /// changes it.
        /// </summary>
        protected bool CanPlayerControlThisActor = true;

        /// <summary>
        /// Records the shapes currently touching this actor for later reading.
        /// </summary>
        public virtual void Collision(CollisionObject[] CollisionObjectList)
        {
            this.CollisionObjectList = CollisionObjectList;
        }
        public virtual void NoCollision()
        {
            this.CollisionObjectList = new CollisionObject[0];
        }
        /// <summary>
        /// The body is removed only if one was created, since an actor that never built one leaves
        /// it null. A carried actor also releases the player's hold on it.
        /// </summary>
        public override void OnVanish(Actor2DReasonForVanished reason)
        {
            if(body!=null)
            world.DeleteObject(body);
            if (IsTaking)
                GetPlayer().DropObject();
        }

        public Player GetPlayer()
        {
            return ((EntityStageScene)Scene).player;
        }

        public virtual void CollisionControl() { }
        public Body GetBody()
        {
            return body;
        }
        public bool GetIsFlying()
        {
            return IsFlying;
        }

        /// <summary>
        /// Returns the shapes the manager reports for a rectangle at CenterPos of size RectSize,
        /// minus any shape listed in ExceptionShape. The attribute's Team and TeamMask are forced
        /// to ALL first, so team settings never narrow the query. An empty hit gives a new
        /// zero-length array.
        /// </summary>
        public CollisionObject[] GetHitRectangleObjects(Vector2D CenterPos, Vector2D RectSize,
            ObjectAttribute attribute, CollisionObject[] ExceptionShape,bool DebugDrawingFlag = false, bool AllowableDip = false)
        {
            List<CollisionObject> ret = new List<CollisionObject>();
            int ch = 0;
            CollisionObject[] ob = null;
            attribute.Team = Team.ALL;
            attribute.TeamMask = Team.ALL;
            // The manager fills ob with candidate shapes and ch with how many are valid; only the
            // first ch entries are read.
            world.manager.GetHitRectangle(CenterPos.X, CenterPos.Y, RectSize.X, RectSize.Y,ref attribute, ref ob, ref ch);

            // Queued rectangles are drawn only when DebugDrawing is on, and the queue is cleared
            // in OnDraw.
            if (DebugDrawingFlag)
            {
                DebugDrawRectangles.Add(new RectFA(new RectF(CenterPos.X, CenterPos.Y, RectSize.X, RectSize.Y)));
            }

            if (ch == 0)
                return new CollisionObject[0];

            //オブジェクトをリストに詰める
            for (int i = 0; i < ch; i++)
            {
                bool IsException = false;
                // Comparison is by reference, and a hit is dropped if it matches any listed
                // exclusion.
                foreach (CollisionObject s in ExceptionShape)
                {
                    if (s == ob[i])
                    {
                        IsException = true;
                    }
                }

                if (!IsException)
                {
                    ret.Add(ob[i]);
                }
            }

            return ret.ToArray();
        }
        /// <summary>
        /// Variant of the query above that excludes a single shape.
        /// </summary>
        public CollisionObject[] GetHitRectangleObjects(Vector2D CenterPos, Vector2D RectSize,
            ObjectAttribute attribute, CollisionObject ExceptionShape, bool DebugDrawingFlag = false, bool AllowableDip = false)
        {
            List<CollisionObject> ret = new List<CollisionObject>();
            int ch = 0;
            CollisionObject[] ob = null;
            attribute.Team = Team.ALL;
            attribute.TeamMask = Team.ALL;
            world.manager.GetHitRectangle(CenterPos.X, CenterPos.Y, RectSize.X, RectSize.Y,ref attribute, ref ob, ref ch);


            if (DebugDrawingFlag)
            {
                DebugDrawRectangles.Add(new RectFA(new RectF(CenterPos.X, CenterPos.Y, RectSize.X, RectSize.Y)));
            }

            if (ch == 0)
                return new CollisionObject[0];
            for (int i = 0; i < ch; i++)
            {
                if (ExceptionShape != ob[i])
                {
                    ret.Add(ob[i]);
                }
            }

            return ret.ToArray();
        }
        /// <summary>
        /// Rotated variant. Angle is in degrees and is converted to radians for the manager, while
        /// the debug rectangle keeps the degree value.
        /// </summary>
        public CollisionObject[] GetHitRectangleObjects(Vector2D CenterPos, Vector2D RectSize,
            ObjectAttribute attribute, float Angle, CollisionObject ExceptionShape, bool DebugDrawingFlag = false)
        {
            List<CollisionObject> ret = new List<CollisionObject>();
            int ch = 0;

            CollisionObject[] ob = null;
            attribute.Team = Team.ALL;
            attribute.TeamMask = Team.ALL;
            world.manager.GetHitRectangle(CenterPos.X, CenterPos.Y, RectSize.X, RectSize.Y,Expand.Deg2Rad(Angle), ref attribute, ref ob, ref ch);


            if (DebugDrawingFlag)
            {
                DebugDrawRectangles.Add(new RectFA(new RectF(CenterPos.X, CenterPos.Y, RectSize.X, RectSize.Y),Angle));
            }

            if (ch == 0)
                return new CollisionObject[0];
            //自分の判定を除いたものをリストに詰める
            for (int i = 0; i < ch; i++)
            {
                if (ExceptionShape != ob[i])
                {
                    ret.Add(ob[i]);
                }
            }

            return ret.ToArray();
        }
        /// <summary>
        /// Converts hue (degrees, with 360 treated as 0), saturation and value (both 0–255) into an
        /// opaque Color. i picks the 60-degree sector and f the position inside it; p, q and t are
        /// the low, falling and rising channel levels. Example: h=120, s=255, v=255 gives i=2, f=0,
        /// p=0, t=0, so case 2 returns (0, 1, 0), pure green. A hue for which i falls outside 0–5,
        /// such as a negative one, returns the default Color().
        /// </summary>
        public static Color FromRgb(int h,int s,int v)
        {
            if (h == 360)
                h = 0;
            int i = (int)(Math.Floor((double)h / 60.0) % 6);
            float f = (float)h / 60.0f - (float)i;
            
            float p = (float)v / 255.0f * (1.0f - ((float)s / 255.0f));
            float q = (float)v / 255.0f * (1.0f - (f * ((float)s / 255.0f)));
            float t = (float)v / 255.0f * (1.0f - ((1.0f - f) * ((float)s / 255.0f)));

            Color color = new Color();
            switch (i)
            {
                case 0:
                    color=new Color((float)v / 255.0f,t,p,1.0f);
                    break;
                case 1:
                    color = color = new Color(q,(float)v / 255.0f,p,1.0f);
                    break;

                case 2:
                    color = new Color(p,(float)v / 255.0f,t,1.0f);
                    break;

                case 3:
                    color = new Color(p,q,(float)v / 255.0f,1.0f);
                    break;

                case 4:
                    color = new Color(t, p,(float)v / 255.0f,1.0f);
                    break;

                case 5:
                    color = new Color((float)v / 255.0f , p, q,1.0f);
                    break;

            }
            return color;
        }

        /// <summary>
        /// Draws red overlays. Axis-aligned rectangles are anchored at the left-top, and rotated
        /// ones at the centre with the stored angle.
        /// </summary>
        public override void OnDraw()
        {
            if (DebugDrawing)
            {
                foreach (var rf in DebugDrawRectangles)
                {
                    if (rf.angle == 0)
                        DrawRectangle(new Vector2D(), new Vector2D(), CenterPosition.LeftTop, 0.0f, new Vector2D(1, 1),
                        new RectF(rf.rect.X, rf.rect.Y, rf.rect.Width, rf.rect.Height), null, new Color(1, 0, 0, 0.8f), AlphaBlend.Min, 10);
                    else
                        DrawRectangle(new Vector2D(), new Vector2D(), CenterPosition.Center, rf.angle, new Vector2D(1, 1),
                        new RectF(rf.rect.X, rf.rect.Y, rf.rect.Width, rf.rect.Height), null, new Color(1, 0, 0, 0.8f), AlphaBlend.Inverse, 10);
                }
            }
            // Cleared every frame even when DebugDrawing is off, so queued rectangles neither pile
            // up nor stay past one frame.
            DebugDrawRectangles.Clear();
        }

        /// <summary>
        /// CanTake is false unless a subclass sets it. The default hooks below report that the
        /// actor catches nothing, cannot be thrown or stepped on, and is not heavy.
        /// </summary>
        public virtual bool CanTakeOut()
        {
            return this.CanTake;
        }
        public virtual BodyActor2D CatchActor()
        {
            return null;
        }
        public bool CanPlayerControlTActorInTaking()
        {
            return CanPlayerControlThisActor;
        }
        public virtual bool Throw()
        {
            return false;
        }
        public virtual bool Step()
        {
            return false;
        }
        public virtual void PlayerControl(Player player)
        {

        }
        public virtual bool IsHeavy()
        {
            return false;
        }
        public virtual void SensorTouch(BodyActor2D Reason)
        {

        }

        /// <summary>ダメージを受ける時に強制的に呼ばれます</summary>
        public virtual void Damage() { }
        /// <summary>ダメージを受ける時の理由が分かれば、その理由と共に呼んでください</summary>
        /// <param name="Reason">ダメージを受ける原因</param>
        public virtual void Damage(BodyActor2D Reason)
        {
            // The default ignores the reason and calls the parameterless Damage, so a subclass may
            // override just one of the two.
            Damage();
        }
        public void DeleteCollisionObjectList()
        {
            CollisionObjectList = new CollisionObject[0];
        }
        /// <summary>動く床に乗せる時に使う速度</summary>
        public virtual Vector2D GetVelocityForMovingFloor()
        {
            // Moving floors get the body's own velocity; this throws if no body was created.
            return body.GetVelocity();
        }

        /// <summary>覆っているオブジェクトを取る</summary>
        protected virtual HashSet<BodyActor2D> GetObjectOnThisActor()
        {
            return null;
        }
        /// <summary>覆っているオブジェクトを再帰的に取る</summary>
        public HashSet<BodyActor2D> GetObjectListOnThisActor()
        {
            // Collects the actors returned by GetObjectOnThisActor and, recursively, whatever
            // rests on each of them. The base GetObjectOnThisActor returns null, which yields an
            // empty set. An actor is skipped if it is this one or is already in the set. Example:
            // if A reports B and B reports C, A's result is {B, C}.
            HashSet<BodyActor2D> hs = new HashSet<BodyActor2D>();
            HashSet<BodyActor2D> rideActors = this.GetObjectOnThisActor();
            if (rideActors != null)
            {
                foreach (BodyActor2D act in rideActors)
                {
                    if (act != this && hs.Add(act))
                    {
                        HashSet<BodyActor2D> rideActors2 = act.GetObjectListOnThisActor();

                        foreach (BodyActor2D act2 in rideActors2)
                        {
                            hs.Add(act2);
                        }
                    }
                }
            }
            return hs;
        }

        protected List<RectFA> DebugDrawRectangles = new List<RectFA>();
        /// <summary>
        /// True when Pos lies more than Margin beyond any map edge. With a map 1280 wide and a
        /// margin of 32, X=1313 is out but X=-32 is not, because the tests are strict.
        /// </summary>
        public bool OutScreen(Vector2D Pos,Vector2D MapSize, float Margin)
        {
            if (Pos.X > MapSize.X+ Margin || Pos.X < -Margin || Pos.Y > MapSize.Y+ Margin || Pos.Y < -Margin)
                return true;
            return false;
        }
    }

    /// <summary>
    /// Debug rectangle plus the angle that GetHitRectangleObjects was given. An angle of 0 makes
    /// OnDraw treat it as axis-aligned.
    /// </summary>
    public class RectFA
    {
        public RectF rect;
        public float angle;
        public RectFA(RectF rect, float angle = 0.0f)
        {
            this.angle = angle;
            this.rect = rect;
        }
    }
}
