/*
 * Typed clone contract. Covariant out T lets derived clones satisfy base-typed uses.
 */
namespace Thorlabs.MotionControl.PrivateInternal.Internal
{
    public interface ICloneable<out T>
    {
        T Clone();
    }
}
