/*
 * Two view sizes, Full and Preview; every other name is an alias for one of them.
 */
namespace Thorlabs.MotionControl.DeviceManagerUI
{
    public enum DisplayTypeEnum
    {
        Full = 0,
        Preview = 1,
        Small = Preview,
        Large = Full,
        SmallView = Preview,
        LargeView = Full
    }
}
