/*
 * Supplies default values of T. It is covariant like ICloneable.
 */
namespace Thorlabs.MotionControl.PrivateInternal.Internal
{
    public interface IDefaultValueProvider<out T>
    {
        T GetDefaultValues();
    }
}
