/*
 * Drives the scene's shake from a frame countdown. SetShake writes the strength and IsShake to the
 * EntityStageScene, each update keeps IsShake true while the counter is positive, and EnterRoom or
 * Stop clear it. OnStart must run first, since it fetches the scene the other methods write to.
 */
using System;
using umw;

namespace FENNOVEL
{
    class ShakeControler : BaseActor2D
    {
        EntityStageScene ESS;

        public ShakeControler()
        {
            IsShown = false;
        }

        #region Event


        public override void OnStart()
        {
            base.OnStart();
            // The cast throws if this actor's scene is not an EntityStageScene.
            ESS = (EntityStageScene)Scene;
        }


        public override void EnterRoom()
        {
            ESS.IsShake = false;
            Counter = 0;
            ESS.ShakeStrength = new Vector2D();
        }

        public override void OnUpdate()
        {
            // After SetShake(3, s), updates see 3, 2 and 1 and keep shaking; the fourth sees 0 and
            // clears IsShake.
            if (Counter > 0)
            {
                ESS.IsShake = true;
                Counter--;
            }
            else
            {
                ESS.IsShake = false;
            }
        }
        #endregion

        #region Func
        int Counter;
        Vector2D Strength;

        public void SetShake(int time,Vector2D strength)
        {
            Counter = time;
            Strength = strength;
            ESS.ShakeStrength = strength;
            ESS.IsShake = true;
        }

        public void Stop()
        {
            Counter = 0;
            ESS.IsShake = false;
        }
        #endregion
    }
}
