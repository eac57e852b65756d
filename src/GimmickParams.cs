/*
 * Holds the KeysColor enum with its four values R, G, B and Y.
 */
namespace FENNOVEL
{
    static class GimmickParams
    {
        public enum KeysColor { R, G, B, Y }
    }
}
