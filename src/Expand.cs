/*
 * Extension helpers for floats, 2D vectors, strings and collision objects. They convert angles
 * between degrees and radians, turn angles into direction vectors, measure and compare distances,
 * pick random points on a circle and break text into fixed-width lines. They hold no state of
 * their own; GetAround reads the shared random generator in Common.
 */
using System;
using System.Collections.Generic;
using umw;
using Collision2D;

namespace FENNOVEL
{
    static class Expand
    {
        //floatを拡張し絶対値を返すメソッド
        public static float abs(this float f) { return Math.Abs(f); }
        //Actorを拡張しBodyクラスから* Collision2.CollisionObject * をUserDataに使っているので、
        //それを利用して* Collision2.CollisionObject *を取得し、そのCollisionObjectを基にBodyクラスのActorを返す
        public static BodyActor2D GetBodyActor2D(this Collision2D.CollisionObject co)
        {
            // The collision object's UserData must hold a Body; any other value makes the cast
            // throw.
            return ((Body)co.UserData).GetActor();
        }

        //フロート型を拡張しその値を角度だとみなしその値を2Dベクトルで返す
        //例　90fの値で呼ばれたら(0,1)のVector2Dを返す
        public static Vector2D ConvertToVector2D(this float angle)
        {
            // The angle is in degrees. For 90 this gives cos 90° ≈ 0 and sin 90° = 1, so roughly
            // (0, 1).
            return new Vector2D { X = (float)Math.Cos(angle.Deg2Rad()), Y = (float)Math.Sin(angle.Deg2Rad()) };
        }
        //ベクトクラスを拡張しdistanceの値を半径とし、
        //src.Positionを中心とする円周の数から１つ位置を取り、その位置をVector2Dで返す
        public static Vector2D GetAround(this Vector2D src, float distance)
        {
            Vector2D unit;

            unit = new Vector2D();

            // theta is uniform over [0, 2π), so the unit vector points in a random direction and
            // the result lies exactly distance away from src.
            double theta = Common.random.NextDouble() * 2 * Math.PI;

            unit.X = (float)Math.Cos(theta);
            unit.Y = (float)Math.Sin(theta);

            return src + distance * unit;
        }
        //ベクトクラスを拡張しstart座標からgoal座標にまで到達するのに必要な角度を返す
        //start(0,0) goal(1,0)の場合0arc
        public static float GetRadAngle(this Vector2D src)
        {
            // Atan2 returns radians in (-π, π]. For example, (1, 0) gives 0 and (0, 1) gives π/2.
            return (float)Math.Atan2(src.Y,src.X);
        }
        //フロート型を拡張しラジアン(arc)を度数法の角度に変換する。
        public static float Rad2Deg(this float a) { return a * 180 / 3.1415927f; }
        //フロート型を拡張し度数法の角度をラジアン(arc)に変換する。
        public static float Deg2Rad(this float a) { return a * 3.1415927f / 180; }

        //ベクトル型を拡張し(thisからtargetへの距離)がvalueより小さい場合trueを返す。それ以外はfalse
        public static bool LengthLessThanValue(this Vector2D src, Vector2D target, float value)
        {
            // Compares squared lengths to avoid a square root. With src (0,0) and target (3,4), a
            // is 25, so value 6 (36) returns true and value 5 (25) returns false.
            float a = (src.X - target.X) * (src.X - target.X) + (src.Y - target.Y) * (src.Y - target.Y);
            if (a < value * value)
                return true;
            else
                return false;
        }

        //ストリング型を拡張しテキストをボックスの横幅に収まるように改行させ、返す
        public static string substringAtCount(this string source, int count)
        {
            List<string> retList = new List<string>();

            // For example, 10 characters with count 4 give ceiling(2.5) = 3 chunks of 4, 4 and 2
            // characters.
            int iteration = (int)Math.Ceiling((double)source.Length / (double)count);

            for (int i = 0; i < iteration; ++i)
            {

                int position = count * i;

                if (position >= source.Length) break;

                if (position + count > source.Length)
                {

                    retList.Add(source.Substring(position));
                }
                else
                {

                    retList.Add(source.Substring(position, count));
                }
            }
            // Every chunk, the last included, is followed by a newline, and an empty source
            // returns an empty string.
            string retStr = "";
            foreach (string s in retList)
            {
                retStr += s;
                retStr += "\n";
            }

            return retStr;
        }

        //ベクトル型を制限しAからBへの2Dベクトルを返す
        public static Vector2D GetVectorToTarget(this Vector2D A, Vector2D B, bool Normalize)
        {
            // R points from A to B and becomes unit length only when Normalize is set.
            Vector2D R = B - A;
            if (Normalize)
                R.Normalize();


            return R;
        }
        //ベクトル型を拡張しそのベクトルをIntにする
        public static void ToInteger(this Vector2D A)
        {
            A.X = (int)A.X;
            A.Y = (int)A.Y;
        }
        //ベクトル型を拡張しその長さを返す。
        public static float Length(this Vector2D A,Vector2D B)
        {
            // Distance between A and B, taken as the length of their difference.
            return (A - B).Length();
        }

    }
}
