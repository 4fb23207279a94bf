namespace Thorlabs.MotionControl.Joystick.Model.HidInput
{
    /// <summary>Vendor, product and version ids a device reports.</summary>
    internal class HidDeviceAttributes
    {
        public HidDeviceAttributes(int vendorId, int productId, int version)
        {
            VendorId = vendorId;
            ProductId = productId;
            Version = version;
        }

        public int VendorId { get; private set; }

        public int ProductId { get; private set; }

        public int Version { get; private set; }
    }
}
