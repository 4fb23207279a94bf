/*
 * Models a benchtop brushless controller by handing fixed identity values to the BBD3-series base:
 * the description, the model string "BBD302", the count 2, device type 103 and Ethernet card
 * address 24. The class adds no behaviour of its own.
 */
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericMotors;

namespace Thorlabs.MotionControl.KinesisSimulator.Model.BenchtopBrushless
{
    public class BenchtopBrushlessBBD302 : BenchtopBrushlessBBD3Series
    {
        public const string DEVICE_DESCRIPTION = "BBD302 Motor Controller";

        public const int DEVICE_TYPE_ID        = 103;

        public const byte ETHERNET_CARD_ADDRESS = 24;



        public BenchtopBrushlessBBD302(ConstructionDefinition definition, LookupID simulationTypeID, long deviceID, string serialNumber) :base(definition, simulationTypeID, deviceID, serialNumber, 
                                                                                                                                            DEVICE_DESCRIPTION, "BBD302", 2, DEVICE_TYPE_ID, ETHERNET_CARD_ADDRESS)
        {
        }
    }
}
