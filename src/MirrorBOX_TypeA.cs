/*
 * Mirror block that turns a magic stream by 90 degrees. RightDown selects both its sprite and one
 * of two direction mappings.
 */
using umw;
using Collision2D;

namespace FENNOVEL
{
	class MirrorBOX_TypeA : Block,MirrorInterface
	{
        public readonly bool RightDown;
		public MirrorBOX_TypeA(Vector2D pos,bool rightDown):base(pos)
		{
            RightDown = rightDown;
			SetInitData(Common.DrawingPriority.MagicStreamObject,Common.ActorType.Mirror,"MirrorBox_A");
		}
        public override void OnStart()
		{
			base.OnStart();
			Texture = umw.GraphicsManager.CreateTexture("gfx/gimmick/MirrorBox.dds");
			// Sprite column 1 of the 44x44 sheet for RightDown, column 0 otherwise.
			if(RightDown)
			{
				Src = Common.CutTexture(1,0,44,44);
			}
			else
			{
				Src = Common.CutTexture(0,0,44,44);
			}
		}

        #region MirrorInterface
        /// <summary>
        /// RightDown maps UP to LEFT, DOWN to RIGHT, RIGHT to DOWN and LEFT to UP; the other
        /// setting maps UP to RIGHT, DOWN to LEFT, RIGHT to UP and LEFT to DOWN.
        /// </summary>
        public MagicStream.MS_Direct GetNextDirection(Vector2D Pos,MagicStream.MS_Direct Current)
		{
			if(RightDown)
			{
				switch(Current)
				{
					case MagicStream.MS_Direct.UP: return MagicStream.MS_Direct.LEFT; 
					case MagicStream.MS_Direct.DOWN: return MagicStream.MS_Direct.RIGHT; 
					case MagicStream.MS_Direct.RIGHT: return MagicStream.MS_Direct.DOWN; 
					case MagicStream.MS_Direct.LEFT: return MagicStream.MS_Direct.UP; 
				}
			}
			else
			{
				switch(Current)
				{
					case MagicStream.MS_Direct.UP: return MagicStream.MS_Direct.RIGHT; 
					case MagicStream.MS_Direct.DOWN: return MagicStream.MS_Direct.LEFT; 
					case MagicStream.MS_Direct.RIGHT: return MagicStream.MS_Direct.UP; 
					case MagicStream.MS_Direct.LEFT: return MagicStream.MS_Direct.DOWN; 
				}
			}
			// Any value outside the four handled cases passes through unchanged.
			return Current;
		}	
        #endregion
    }
}
