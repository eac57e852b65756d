/*
 * Wraps one effect file as a scene actor. OnStart loads the effect, and Play starts an instance at
 * a 2D position and keeps its handle. Every update re-applies scale, rotation and translation to
 * that handle until the instance ends. Size is multiplied by 6, and Y is negated and offset by 24
 * to form the effect transform. A static counter shared by all instances limits how many actors
 * may have an effect playing: each actor takes one slot on its first Play and returns it in
 * OnUpdate once the handle no longer exists. Actors played with Vanish set remove themselves when
 * their effect ends or is refused.
 */
using umw;

namespace FENNOVEL
{
    class EffectActor : BaseActor2D
    {
        /// <summary>
        /// Play refuses while EffectCount is above this, so a count of 80 still passes and can
        /// become 81.
        /// </summary>
        const int EffectLimit = 80;

        Effect VanishEffect;

        EffectHandle handle;

        string FilePath;

        bool Vanish;

        Vector2D Size;

        float angleX, angleY, angleZ;

        Vector2D Pos;

        /// <summary>
        /// Shared by every EffectActor; each actor adds at most one while played is set, and any
        /// EnterRoom sets it back to 0.
        /// </summary>
        public static int EffectCount;
        /// <summary>
        /// Marks that this actor holds a slot in EffectCount, so repeated Play calls during one
        /// effect are not counted twice.
        /// </summary>
        bool played = false;

        //エフェクトアクター。エフェクトファイルのパスを指定する。
        public EffectActor(string filepath)
        {
            Pos = new Vector2D();
            Size = new Vector2D(1, 1);
            FilePath = filepath;
            // The actor's own sprite is kept hidden.
            IsShown = false;
            Vanish = false;
        }

        public override void OnStart()
        {
            // Play depends on this having run, since it passes VanishEffect to PlayEffect.
            VanishEffect = this.Scene.EffectManager.CreateEffect(FilePath);
        }


        //サイズ設定(Vector2D(x,y)で指定) x*6(8だと森の所と同じくらい)
        public void SetSize(Vector2D size)
        {
            Size = size;
        }


        //回転設定 上:90
        public void SetRotation(float rX, float rY, float rZ)
        {
            angleX = rX;
            angleY = rY;
            angleZ = rZ;
            if (handle != null)
            {
                Vector2D tmp = Pos;
                // Size (1,1) and Pos (100,50) give scale (6,6,10) and translation (100,-26,0);
                // every transform call here uses this formula.
                handle.SetBaseSRT(Size.X*6, Size.Y*6, 10, angleX, angleY, angleZ, tmp.X, -tmp.Y + 24, 0.0f);
            }
        }


        //部屋に入った時のリセット
        public override void EnterRoom()
        {
            played = false;
            // The counter is static, so this clears the slots held by all actors, not only this
            // one.
            EffectCount = 0;
            Stop();
            if (Vanish)
                BeVanished();
        }



        public void SetPosition(Vector2D NewPos)
        {
            Pos = NewPos;
            if (handle != null)
            {
                Vector2D tmp = Pos;
                handle.SetSRT(Size.X * 6, Size.Y * 6, 10, angleX, angleY, angleZ, tmp.X, -tmp.Y + 24, 0.0f);
            }
        }


        //ワールド座標位置設定
        public void SetBasePosition(Vector2D NewPos)
        {
            Pos = NewPos;
            if (handle != null)
            {
                Vector2D tmp = Pos;
                handle.SetBaseSRT(Size.X*6, Size.Y*6, 10, angleX, angleY, angleZ, tmp.X, -tmp.Y + 24, 0.0f);
            }
        }



        //再生
        public void Play(Vector2D Pos, bool Vanish = false)
        {

            // A refused Play with Vanish set removes the actor at once instead of waiting for an
            // effect to end.
            if (EffectCount > EffectLimit)
            {
                if (Vanish)
                    BeVanished();
                return;
            }

            Position = Pos;
            this.Pos = Pos;
            this.Vanish = Vanish;
            handle = Scene.EffectManager.PlayEffect(VanishEffect, 0, 0, 0);
            Vector2D tmp = Pos;
            handle.SetBaseSRT(Size.X * 6, Size.Y * 6, 10, angleX, angleY, angleZ, tmp.X, -tmp.Y + 24, 0.0f);
            if (!played)
                EffectCount++;
            played = true;
        }



        public override void OnUpdate()
        {
            // A missing or finished handle returns this actor's slot once, because played guards
            // the decrement, and removes actors flagged Vanish.
            if (handle == null || !handle.Exists())
            {
                if (played)
                {
                    played = false;
                    EffectCount--;
                }
                if (Vanish)
                    BeVanished();
                return;
            }
            if(handle!=null)
            {
                Vector2D tmp = Pos;
                // Re-applied each update so later SetSize, SetRotation or position changes reach a
                // running effect.
                handle.SetBaseSRT(Size.X * 6, Size.Y * 6, 10, angleX, angleY, angleZ, tmp.X, -tmp.Y + 24, 0.0f);
            }
        }



        //停止
        public void Stop()
        {
            // The null check makes Stop, and likewise Pause, do nothing before the first Play.
            if (handle != null)
                handle.Stop();
        }


        public bool IsPlaying()
        {
            if (handle != null && handle.Exists())
                return true;
            return false;
        }

        //一時停止
        public void Pause()
        {
            if (handle != null)
                handle.Pause();
        }


        public override void OnVanish(Actor2DReasonForVanished reason)
        {
            
        }

    }
}
