using Collision2D;

namespace FENNOVEL
{
    //当たり判定の種別の別名。値は調べる相手が生成されたビット(Common.CollisionBits)
    enum ObjectType : ushort
    {
        RECTANGLE = Common.CollisionBits.RigidObject,
        MOVEAREA = Common.CollisionBits.Sensor,
        ENEMY = Common.CollisionBits.Player,
    }
    enum ATTR : ushort { BODY_AIR_AREA = Common.CollisionBits.Wind }
    static class ObjectGroup
    {
        public const ushort Sensor = (ushort)Common.CollisionBits.Sensor, Vortex = (ushort)Common.CollisionBits.Wind;
    }
    static class TypeAttribute
    {
        public enum Player : ushort { Player = Common.CollisionBits.Player }
    }
    static class CollisionManager
    {
        public const Team NONE_TEAM = Team.NULL;
    }
}
