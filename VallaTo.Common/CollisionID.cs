/*
 * Names collision identifiers; NoCollider is zero, so an unset value equals it.
 */
namespace VallaTo.Common
{
    public enum CollisionID
    {
        NoCollider = 0
    }
}
