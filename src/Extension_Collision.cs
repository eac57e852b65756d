/*
 * Extension helpers over the Collision2D types. GetCollisions asks the manager for everything
 * overlapping a rectangle or circle object, using a filter built from that object's own type group
 * and mask. It then keeps only hits that are not the object itself and whose BodyActor2D exists
 * and is alive. GetAttribute builds the same team-agnostic filter on its own for callers that need
 * it.
 */
using System.Collections.Generic;
using System.Linq;
using Collision2D;
using umw;

namespace FENNOVEL
{
    static class Extension_Collision
    {
        /// <summary>
        /// Returns null when the object is neither an ObjectRectangle nor an ObjectCircle, or when
        /// the query reports zero hits. It can return an empty, non-null array when every hit is
        /// dropped by the filter, so callers must handle both cases.
        /// </summary>
        public static CollisionObject[] GetCollisions(this Manager manager, CollisionObject collisionObject)
        {
            CollisionObject[] ret = null;
            ObjectRectangle rect = collisionObject as ObjectRectangle ;
            ObjectCircle circle = collisionObject as ObjectCircle;
            int count = 0;



            if (rect != null)
            {
                
                // Starts as null and is passed by ref, so the manager supplies the array. Only the
                // first count entries are valid, which is why the loop below bounds on count
                // rather than on buffer.Length.
                CollisionObject[] buffer = null;
                Collision2D.ObjectAttribute attr = new Collision2D.ObjectAttribute()
                {
                    Team = Collision2D.Team.ALL,
                    TeamMask = Collision2D.Team.ALL,
                    TypeGroup = rect.GetTypeGroup(),
                    TypeMask = rect.GetTypeMask()
                };
                // Both team fields are Team.ALL, so only the type group and type mask taken from
                // the queried object narrow the result.
                manager.GetHitRectangle(rect.PosX, rect.PosY, rect.Width, rect.Height, ref attr, ref buffer, ref count);
                if (count > 0)
                {
                    List<CollisionObject> rtObjs = new List<CollisionObject>();
                    // Drops the queried object itself and any hit with no owning actor or a dead
                    // one. The null check must come before IsAlive to avoid a null dereference.
                    for (int i = 0; i < count; i++)
                        if (buffer[i] != collisionObject && buffer[i].GetBodyActor2D() !=null&& buffer[i].GetBodyActor2D().IsAlive)
                        {
                            rtObjs.Add(buffer[i]);
                        }
                    // Copies the survivors into a fresh array. For example, 3 raw hits, one of
                    // which is the caller, give a 2-element result.
                    ret = rtObjs.ToArray();

                }
                else
                {
                    ret = null;
                }

            }
            // Written as a separate if rather than an else, and it reuses count. It works the same
            // way as the rectangle branch but queries by centre and radius.
            if (circle != null)
            {
                CollisionObject[] buffer = null;
                Collision2D.ObjectAttribute attr = new Collision2D.ObjectAttribute()
                {
                    Team = Collision2D.Team.ALL,
                    TeamMask = Collision2D.Team.ALL,
                    TypeGroup = circle.GetTypeGroup(),
                    TypeMask = circle.GetTypeMask()
                };
                manager.GetHitCircle(circle.PosX, circle.PosY, circle.Radius, ref attr, ref buffer, ref count);
                if (count > 0)
                {
                    List<CollisionObject> rtObjs = new List<CollisionObject>();
                    for (int i = 0; i < count; i++)
                        if (buffer[i] != collisionObject && buffer[i].GetBodyActor2D() !=null&& buffer[i].GetBodyActor2D().IsAlive)
                        {
                            rtObjs.Add(buffer[i]);
                        }
                    
                    ret = rtObjs.ToArray();

                }
                else
                {
                    ret = null;
                }
            }
            // Null when neither shape matched.
            return ret;
        }
        public static Vector2D GetPos(this CollisionObject CO)
        {
            return new Vector2D(CO.PosX, CO.PosY);
        }
        /// <summary>
        /// Same attribute that GetCollisions builds inline: all teams, with type group and mask
        /// copied from the object.
        /// </summary>
        public static ObjectAttribute GetAttribute(this CollisionObject co)
        {
            return new ObjectAttribute()
            {
                Team = Team.ALL,
                TeamMask = Team.ALL,
                TypeGroup = co.GetTypeGroup(),
                TypeMask = co.GetTypeMask()
            };
        }
    }

}
