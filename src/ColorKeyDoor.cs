/*
 * A fixed 64x64 door that collides until the player touches it while the stage parameters record
 * its colour key. It then switches to its open frame, stops colliding, and plays an effect and a
 * sound. OnStart builds the body, texture, effect actor and sound. EnterRoom restores the open
 * state that ExitRoom saved in OldOpened, and it resets the contact list and the frame counter.
 * OnUpdate polls CheckTouchPlayer each frame, so an opened door stays open after the room is left
 * and entered again.
 */
using umw;
using Collision2D;

namespace FENNOVEL
{
    class ColorKeyDoor : BodyActor2D
    {
        GimmickParams.KeysColor KeyColor;
        /// <summary>
        /// OldOpened carries IsOpened from ExitRoom to the next EnterRoom.
        /// </summary>
        bool IsOpened, OldOpened;
        EffectActor OpenEffect;
        StaticSound OpenSE;
        /// <summary>
        /// CheckTime counts frames since EnterRoom and gates opening in OnUpdate.
        /// </summary>
        int CheckTime;
        public ColorKeyDoor(Vector2D Pos, GimmickParams.KeysColor col)
        {
            KeyColor = col;
            Position = Pos;
            InitPosition = Position;
            DrawingPriority = 3;
            ActorName = "ColorKeyDoor";
            IsOpened = false;
            OldOpened = false;
            DrawingPriority = (int)Common.DrawingPriority.Object;
        }

        public override void EnterRoom()
        {
            IsOpened = OldOpened;
            int KeyColorNumber = 0;
            CheckTime = 0;
            // The key colour picks a sprite column: R is 0, Y is 1, B is 2 and G is 3. The open
            // frames sit four columns further right, so an open green door uses column 7.
            switch (KeyColor)
            {
                case GimmickParams.KeysColor.R :
                    KeyColorNumber = 0;
                    break;
                case GimmickParams.KeysColor.G :
                    KeyColorNumber = 3;
                    break;
                case GimmickParams.KeysColor.B :
                    KeyColorNumber = 2;
                    break;
                case GimmickParams.KeysColor.Y :
                    KeyColorNumber = 1;
                    break;
                default :
                    break;
            }
            if (IsOpened)
            {
                // An open door uses its open frame and turns its collision off, so the player
                // passes through.
                Src = Common.CutTexture(KeyColorNumber + 4, 0, 64, 64);
                body.GetShape().IsHit = false;
            }
            else
            {
                Src = Common.CutTexture(KeyColorNumber, 0, 64, 64);
                body.GetShape().IsHit = true;
            }
            // Emptying the contact list makes CheckTouchPlayer report no touch until the list is
            // filled again.
            CollisionObjectList = new CollisionObject[0];
        }

        public override void ExitRoom()
        {
            OldOpened = IsOpened;
        }


        public override void OnStart()
        {
            Position = InitPosition;
            this.Texture = GraphicsManager.CreateTexture("gfx/gimmick/keyDoor.dds");
            world = ((EntityStageScene)Scene).GetWorld();
            // A 64x64 rectangle with RigidObject as its type group; it is placed at the door's
            // position below.
            ObjectRectangle rect = world.manager.CreateRectangle(64, 64, (ushort)Common.CollisionBits.RigidObject, 0x0313);
            rect.PosX = Position.X;
            rect.PosY = Position.Y;
            rect.IsHit = true;
            body = new Body(rect, world);
            // Fixed so the body is not moved by the physics world.
            body.IsFixed = true;
            body.SetActor(this);
            Src = Common.CutTexture((int)KeyColor, 0, 64, 64);

            string EffectPath = "";
            switch (KeyColor)
            {
                case GimmickParams.KeysColor.R :
                    EffectPath = "effect/OpenKeyR.efk";
                    break;
                case GimmickParams.KeysColor.G :
                    EffectPath = "effect/OpenKeyG.efk";
                    break;
                case GimmickParams.KeysColor.B :
                    EffectPath = "effect/OpenKeyB.efk";
                    break;
                case GimmickParams.KeysColor.Y :
                    EffectPath = "effect/OpenKeyY.efk";
                    break;
                default:
                    break;
            }
            OpenEffect = new EffectActor(EffectPath);
            this.Scene.AddActor(OpenEffect);
            // The opening effect is drawn at twice its size.
            OpenEffect.SetSize(new Vector2D(2, 2));
            OpenSE = SoundManager.CreateStaticSound("se/gimmick/ColorDoorOpen.wav", 3, Option.MaxSEVolume, false);
        }

        public override void OnUpdate()
        {
            CheckTime++;
            if (!IsOpened)
            {
                // CheckTime is incremented before this test, so the earliest frame that can open
                // the door is the sixth update after EnterRoom.
                if (CheckTouchPlayer() && CheckTime > 5)
                {
                    // ColorKey is indexed by the enum's integer value, not by the sprite column
                    // mapping used below.
                    if (((EntityStageScene)Scene).GetStageparams().ColorKey[(int)KeyColor] == true)
                    {
                        IsOpened = true;
                        int KeyColorNumber = 0;
                        switch (KeyColor)
                        {
                            case GimmickParams.KeysColor.R:
                                KeyColorNumber = 0;
                                break;
                            case GimmickParams.KeysColor.G:
                                KeyColorNumber = 3;
                                break;
                            case GimmickParams.KeysColor.B:
                                KeyColorNumber = 2;
                                break;
                            case GimmickParams.KeysColor.Y:
                                KeyColorNumber = 1;
                                break;
                            default:
                                break;
                        }
                        Src = Common.CutTexture(KeyColorNumber + 4, 0, 64, 64);
                        body.GetShape().IsHit = false;
                        OpenEffect.Play(Position, false);
                        OpenSE.Play(false);
                    }
                }
            }
            Expand.ToInteger(Position);
        }
        /// <summary>
        /// Returns true when any entry in CollisionObjectList belongs to a live actor whose type
        /// group is Player. Null entries and dead actors are skipped, and an empty list gives
        /// false.
        /// </summary>
        public bool CheckTouchPlayer()
        {
            if (CollisionObjectList.Length > 0)
            {
                foreach (CollisionObject BodyObj in CollisionObjectList)
                {
                    if (BodyObj == null || !Expand.GetBodyActor2D(BodyObj).IsAlive )
                    {
                        continue;
                    }
                    if (BodyObj.GetTypeGroup() == (ushort)Common.CollisionBits.Player)
                    {
                        return true;

                    }
                }
            }
            return false;
        }
        
    }
}
