/*
 * Exposes a settable byte index, limiting values to the range 0 to 255.
 */
namespace Thorlabs.MotionControl.PrivateInternal.Internal
{
    public interface IIndexed
    {
        byte Index {get; set;}
    }
}
