/*
 * Left-anchored text label that rebuilds its text on every update as the fixed caption, then " :
 * ", then the current KeyID, so any change to the public KeyID shows up on the next update.
 */
using umw;

namespace FENNOVEL
{
	class KeySettingActor : Actor2DText
	{
		public int KeyID;
		string ConstText;
		public KeySettingActor( Vector2D Pos, string text,int KeyID)
		{
			this.Font = Common.UzuraFont;
			this.ConstText = text;
			this.Position = Pos;
			this.KeyID = KeyID;
			this.CenterPosition = CenterPosition.LeftCenter;
			this.DrawingPriority = 17;
		}

		public override void OnUpdate()
		{
			this.Text = ConstText + string.Format(" : {0}", this.KeyID);
		}
	}
}
