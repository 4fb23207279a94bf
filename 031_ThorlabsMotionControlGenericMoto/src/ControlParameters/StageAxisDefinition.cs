namespace Thorlabs.MotionControl.GenericMotorCLI.ControlParameters
{
    /// <summary>
    /// Class contains the definition of a stage axis.
    /// </summary>
    public class StageAxisDefinition
    {
        ///<summary> The identifier of the associated stage.</summary>
        private int _stageID;

        ///<summary> The identifier for a particular associated stage axis.</summary>
        private int _axisID;

        /// <summary> The part number of the attached stage. </summary>
        private string _partNumber;

        /// <summary> The hard ware serial number. </summary>
        private int _serialNumber;

        ///<summary> The number of counts per unit. </summary>
        private int _countsPerUnit;

        /// <summary>
        /// Initializes a new instance of the <see cref="StageAxisDefinition"/> class.
        /// </summary>
        /// <param name="stageID">The stage identifier.</param>
        /// <param name="axisID">The stage axis identifier.</param>
        /// <param name="partNumber">The stage part number.</param>
        /// <param name="serialNo">The stage serial number.</param>
        /// <param name="countsPerUnit">The number of conunts per unit.</param>
        public StageAxisDefinition(
            int stageID, 
            int axisID, 
            string partNumber, 
            int serialNo,
            int countsPerUnit)
        {
            // All values are set only here; the class has no setters, so a definition stays fixed
            // once it is built.
            _stageID = stageID;
            _axisID = axisID;
            _partNumber = partNumber;
            _serialNumber = serialNo;
            _countsPerUnit = countsPerUnit;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="StageAxisDefinition"/> class.
        /// </summary>
        public StageAxisDefinition() { }

        /// <summary> The associated stage identifier. </summary>
        public int StageID
        {
            get { return _stageID; }
        }

        /// <summary> The associated stage axis. </summary>
        public int AxisID
        {
            get { return _axisID; }
        }

        /// <summary> The hardware serial number. </summary>
        public int SerialNumber
        {
            get { return _serialNumber; }
        }

        /// <summary> The counts per unit. </summary>
        public int _CountsPerUnit
        {
            // Counts per unit is exposed only through this underscore-prefixed name, and the
            // device-unit parameter class copies the definition through it.
            get { return _countsPerUnit; }
        }

        /// <summary> The attached stage part number. </summary>
        public string PartNumber
        {
            // Stays null when the parameterless constructor is used.
            get { return _partNumber; }
        }
    }
}
