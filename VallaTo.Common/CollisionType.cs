/*
 * Ways to test collisions; NoCollisionCheck is the same value as None.
 */
namespace VallaTo.Common
{
    public enum CollisionType
    {
        None,
        Pixel,
        AABB,
        Circle,
        NoCollisionCheck = None
    }
}
