/*
 * Physics event kinds; None, zero, is the only defined value.
 */
namespace VallaTo.Common
{
    public enum PhysicsEventType
    {
        None
    }
}
