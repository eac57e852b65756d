/*
 * Contract: given a position and the current MS_Direct, implementers return the next MS_Direct.
 */
using static FENNOVEL.MagicStream;
using umw;

namespace FENNOVEL
{
    interface MirrorInterface
    {
        MS_Direct GetNextDirection(Vector2D Pos, MS_Direct Current);
    }
}
