/*
 * Collects the numeric message IDs and code sets the simulator works with, grouped into nested
 * enums by role: commands, setters, requests, getters and responses, plus model, motor and
 * sub-parameter codes. All are ushort-backed except Responses and SubParameters, which are int, so
 * comparing those with the others takes an explicit cast. Within a device family the values
 * usually run in order: a setter, a request and a getter at consecutive numbers, sometimes
 * followed by an acknowledging command. Many members alias another member's value, and one name
 * can mean different numbers in different enums, so a name fixes a number only together with its
 * enum.
 */
namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules
{
    public static partial class DeviceConstants
    {
        /// <summary>
        /// Action and acknowledgement IDs outside the set, request and get pattern;
        /// IEEPROMParamsSimulator and IMoveAbsolute take this type as their command argument.
        /// Unlike Getters, Requests and Setters, Commands has no member with value 0. So
        /// default(Commands) prints as "0" and Enum.IsDefined reports it as undefined, which means
        /// a zeroed field matches no command here.
        /// </summary>
        public enum Commands : ushort
        {
            /// <summary>
            /// Comms
            /// </summary>
            TLI_CMD_DISCONNECT = 0x2,
            /// <summary>
            /// START_MSG and STOP_MSG take the adjacent values 0x11 and 0x12, and FLASH_PROGRAMMING
            /// and NO_FLASH_PROGRAMMING below take 0x17 and 0x18 the same way.
            /// </summary>
            TLI_CMD_START_MSG = 0x11,
            TLI_CMD_STOP_MSG = 0x12,
            TLI_CMD_FLASH_PROGRAMMING = 0x17,
            TLI_CMD_NO_FLASH_PROGRAMMING = 0x18,
            TLI_CMD_SETHOST = 0x50,
            TLI_CMD_IDENTIFY = 0x223,
            /// <summary>
            /// 0x210 sits just below Requests.TLI_REQ_CHANNELENABLE 0x211 and
            /// Getters.TLI_GET_CHANNELENABLE 0x212. It also equals Setters.TBD_SET_ENABLESTATE, so
            /// the same number exists as a command here and as a setter there, and a cast between
            /// the two enums keeps it.
            /// </summary>
            TLI_CMD_CHANNELENABLE = 0x210,
            // Motors
            MOT_MOVE_HOME = 0x443,
            /// <summary>
            /// Each move command sits one above the getter of its parameters. MOT_GET_MOVERELPARAMS
            /// is 0x447 and this is 0x448, and MOT_GET_MOVEABSPARAMS is 0x452 while
            /// MOT_MOVE_ABSOLUTE is 0x453. MOT_MOVE_HOME 0x443 likewise follows MOT_GET_HOMEPARAMS
            /// 0x442. The alias MOT_MoveAbsolute further down shares 0x453.
            /// </summary>
            MOT_MOVE_RELATIVE = 0x448,
            MOT_MOVE_ABSOLUTE = 0x453,
            MOT_MOVE_JOG = 0x46A,
            MOT_MOVE_VELOCITY = 0x457,
            /// <summary>
            /// Completion, stop and stopped interleave. Responses.MOT_MOVE_COMPLETED is 0x464, this
            /// stop is 0x465, and Responses.MOT_MOVE_STOPPED is 0x466, so the stopped response is
            /// this value plus one.
            /// </summary>
            MOT_MOVE_STOP = 0x465,
            /// <summary>
            /// Suspend and resume use the adjacent pair 0x46B and 0x46C.
            /// </summary>
            MOT_SUSPEND_ENDOFMOVES = 0x46B,
            MOT_RESUME_ENDOFMOVES = 0x46C,
            MOT_EEPROMPARAMS = 0x4B9,
            /// <summary>
            /// Ends a three-step run: Requests.MOT_REQ_DCSTATUSUPDATE 0x490,
            /// Getters.MOT_GET_DCSTATUSUPDATE 0x491, then this 0x492. The ACK members
            /// PZ_ACK_PZSTATUSUPDATE, PZ_ACK_NTSTATUSUPDATE, LA_, LAD_, QUAD_, TEC_ and PZMOT_
            /// follow the same request, get, ack spacing. For example, 0x660, 0x661 and 0x662 for
            /// the first of these.
            /// </summary>
            MOT_ACK_DCSTATUS = 0x492,
            MOT_SET_ACTUATORID = 0x4FE,
            // Piezo requests
            PZ_ACK_PZSTATUSUPDATE = 0x662,
            PZ_RESET_PARAMETERS = 0x686,
            /// <summary>
            /// Start and stop of LUT output take 0x706 and 0x707, directly after
            /// Getters.PZ_GET_OUTPUTLUTPARAMS 0x705.
            /// </summary>
            PZ_START_LUTOUTPUT = 0x706,
            PZ_STOP_LUTOUTPUT = 0x707,
            /// <summary>
            /// Setters also has a member named PZ_SET_EEPROMPARAMS, but its value is 0xBD5, not
            /// 0x7D0, so the two are different messages. Likewise PZ_SET_ZERO is 0x658 here but
            /// 0xC29 in Setters, and PZ_SET_LUTVALUETYPE is 0x708 here but 0xBE1 there. Matching by
            /// name alone therefore mixes them up.
            /// </summary>
            PZ_SET_EEPROMPARAMS = 0x7D0,
            PZ_SET_ZERO = 0x658,
            PZ_SET_LUTVALUETYPE = 0x708,
            // Quad Cell Requests
            PZ_SET_NTMODE = 0x603,
            PZ_MOVE_NTCIRCTOHOME = 0x612,
            PZ_SET_NTCIRCDIA = 0x61A,
            PZ_ACK_NTSTATUSUPDATE = 0x666,
            NT_SET_EEPROMPARAMS = 0x7E7,
            // KCube
            KNA_CMD_STARTXYSCAN = 0x6A0,
            /// <summary>
            /// The scan pair brackets a response. KNA_CMD_STARTXYSCAN is 0x6A0,
            /// Responses.KNA_GET_XYSCANLINE is 0x6A1 and this stop is 0x6A2.
            /// </summary>
            KNA_CMD_STOPXYSCAN = 0x6A2,
            // LaserAct Packets
            LA_ENABLEOUTPUT = 0x811,
            LA_DISABLEOUTPUT = 0x812,
            LA_SET_EEPROMPARAMS = 0x810,
            LA_ACK_STATUSUPDATE = 0x822,
            // Rx8 Digital
            LAD_OPENLOOP = 0x813,
            LAD_CLOSEDLOOP = 0x814,
            LAD_MAX_CURRENT_ADJUST = 0x816,
            LAD_FIND_TIA_GAIN = 0x81A,
            LAD_TIA_GAIN_ADJUST = 0x81B,
            LAD_ACK_STATUSUPDATE = 0x827,
            // Encoders
            ENC_ZERO = 0x3A0,
            /// <summary>
            /// ENC_REQ_POSITION 0x3A1 and ENC_GET_POSITION 0x3A2 carry the same names and values as
            /// the members in Requests and Getters. A cast between the enums therefore keeps both
            /// the number and the name it prints as.
            /// </summary>
            ENC_REQ_POSITION = 0x3A1,
            ENC_GET_POSITION = 0x3A2,
            // MX Quad
            QUAD_SET_EEPROMPARAMS = 0x875,
            QUAD_ACK_STATUSUPDATE = 0x882,
            // TEC Controller
            TEC_SET_EEPROMPARAMS = 0x850,
            TEC_ACK_STATUSUPDATE = 0x862,
            /// <summary>
            /// Enable and disable take adjacent values 0x851 and 0x852, just above
            /// TEC_SET_EEPROMPARAMS 0x850.
            /// </summary>
            TEC_SET_ENABLE = 0x851,
            TEC_SET_DISABLE = 0x852,
            // PMD stage packets
            PZMOT_SET_EEPROMPARAMS = 0x8D0,
            /// <summary>
            /// Several PMD stage moves have a Responses member one value up. PZMOT_MOVE_HOME 0x8D1
            /// is followed by PZMOT_HOME_COMPLETED 0x8D2, and PZMOT_MOVE_ATVELOCITY 0x8D5 by
            /// PZMOT_MOVE_COMPLETED 0x8D6. PZMOT_MOVE_STOP 0x8D7 is followed by PZMOT_MOVE_STOPPED
            /// 0x8D8.
            /// </summary>
            PZMOT_MOVE_HOME = 0x8D1,
            PZMOT_MOVE_RELATIVE = 0x8D3,
            PZMOT_MOVE_ABSOLUTE = 0x8D4,
            PZMOT_MOVE_ATVELOCITY = 0x8D5,
            PZMOT_MOVE_STOP = 0x8D7,
            PZMOT_MOVE_JOG = 0x8D9,
            PZMOT_ACK_PZSTATUSUPDATE = 0x8E2,

            /// <summary>
            /// Kept in Commands despite its REQ wording; Responses.TLI_GET_RACK_BAYUSED is 0x61,
            /// one above.
            /// </summary>
            TLI_REQ_RACK_BAYUSED = 0x60,
            /// <summary>
            /// The move-synch IDs form two set, request, get triples with the Requests and Getters
            /// members. These are 0xA00 to 0xA02 for the array and 0xA03 to 0xA05 for the
            /// parameters, and MOT_MOVE_SYNCHSTART takes the next value, 0xA06.
            /// </summary>
            MOT_SET_MOVESYNCHARRAY = 0xA00,
            MOT_SET_MOVESYNCHPARAMS = 0xA03,
            MOT_MOVE_SYNCHSTART = 0xA06,
            /// <summary>
            /// Comes right after the raster triple: Setters 0xA10, Requests 0xA11, Getters 0xA12.
            /// </summary>
            MOT_RASTER_SCAN_MOVE = 0xA13,
            // Other names the simulators use: aliases of the IDs above, and IDs from 0xB00 on in set, request, get order
            MOT_MoveAbsolute = MOT_MOVE_ABSOLUTE,
        }

        /// <summary>
        /// IDs of get messages, each normally one above the matching Requests member and two above
        /// the Setters member. For example, MOT_SET_JOGPARAMS is 0x416, MOT_REQ_JOGPARAMS 0x417 and
        /// MOT_GET_JOGPARAMS 0x418. Because many names share a value, Enum.ToString on such a value
        /// may return any of them. Logs can therefore show an alias rather than the name used in
        /// code.
        /// </summary>
        public enum Getters : ushort
        {
            /// <summary>
            /// Six aliases near the end resolve to this 0x212: MGMSG_MOT_GET_ENABLESTATE,
            /// MOD_CHAN_ENABLE_STATE, MOD_GET_CHANENABLESTATE, MOT_GET_CHANNELENABLESTATE,
            /// MOT_REQ_CHANENABLESTATE and TBD_GET_ENABLESTATE.
            /// </summary>
            TLI_GET_CHANNELENABLE = 0x212,
            /// <summary>
            /// Hardware Messages
            /// </summary>
            TLI_GET_INFO = 0x6,
            /// <summary>
            /// Third slot of the triple Setters.TLI_SET_DEVPARAMS 0x14, Requests.TLI_REQ_DEVPARAMS
            /// 0x15, this 0x16. TLI_GET_INFO 0x6 likewise sits one above TLI_REQ_INFO 0x5.
            /// </summary>
            TLI_GET_DEVPARAMS = 0x16,
            TLI_GET_DIGOUTPUTS = 0x215,
            TLI_GET_RACKDIGOUTPUTS = 0x230,
            TLI_GET_HUBBAY = 0x66,  //To be depreciated. Is just a placeholder in Kinesis.
            TLI_GET_MMILOCK = 0x252,
            // Motor Mesages
            MOT_GET_POSCOUNTER = 0x412,
            MOT_GET_ENCCOUNTER = 0x40B,
            MOT_GET_VELPARAMS = 0x415,
            MOT_GET_JOGPARAMS = 0x418,
            MOT_GET_ADCINPUTS = 0x42C,
            MOT_GET_POWERPARAMS = 0x428,
            MOT_GET_GENMOVEPARAMS = 0x43C,
            MOT_GET_MOVERELPARAMS = 0x447,
            MOT_GET_MOVEABSPARAMS = 0x452,
            MOT_GET_HOMEPARAMS = 0x442,
            MOT_GET_LIMITSWITCHPARAMS = 0x425,
            MOT_GET_BOWINDEX = 0x4F6,
            MOT_GET_DCPIDPARAMS = 0x4A2,
            MOT_GET_AVMODES = 0x4B5,
            MOT_GET_POTPARAMS = 0x4B2,
            MOT_GET_BUTTONPARAMS = 0x4B8,
            MOT_GET_PMDPOSITIONLOOPPARAMS = 0x4D9,
            MOT_GET_PMDMOTOROUTPUTPARAMS = 0x4DC,
            MOT_GET_PMDTRACKSETTLEPARAMS = 0x4E2,
            MOT_GET_PMDPROFILEMODEPARAMS = 0x4E5,
            MOT_GET_PMDJOYSTICKPARAMS = 0x4E8,
            MOT_GET_PMDCURRENTLOOPPARAMS = 0x4D6,
            MOT_GET_PMDSETTLEDCURRENTLOOPPARAMS = 0x4EB,
            MOT_GET_PMDSTAGEAXISPARAMS = 0x4F2,
            MOT_GET_STATUSUPDATE = 0x481,
            MOT_GET_DCSTATUSUPDATE = 0x491,
            MOT_GET_STATUSBITS = 0x42A,
            MOT_GET_TRIGGER = 0x502,
            MOT_GET_PID_LOOP_PARAMS = 0x52B,
            /// <summary>
            /// Target of four aliases, all 0x522: MGMSG_MOT_GET_MMIPARAMS, MOT_GET_KCUBEMMIPARAMS,
            /// MOT_GET_MMIPARAMS and MOT_REQ_MMIPARAMS.
            /// </summary>
            MGMSG_MOT_GET_KCUBEMMIPARAMS = 0x522,
            MGMSG_MOT_GET_KCUBETRIGCONFIG = 0x525,
            MGMSG_MOT_GET_KCUBEPOSTRIGPARAMS = 0x528,
            /// <summary>
            /// Shares 0x532 with POL_GET_POLPARAMS, and the aliases MOT_GET_TRIGIOCONFIG and
            /// MOT_GET_POLPARAMS both resolve to it too. Once a Getters value is 0x532, nothing
            /// records which of these names was meant, and a switch may carry only one case for it.
            /// The setter pair at 0x530 and the request pair at 0x531 overlap in the same way.
            /// </summary>
            MGMSG_MOT_GET_TRIGIOCONFIG = 0x532,
            MOT_GET_LINEARENCODERRESOLUTION = 0x542,
            MOT_GET_SCANPARAMS = 0x552,
            MOT_GET_MFF_OPERPARAMS = 0x512,
            MOT_GET_SOL_OPERATINGMODE = 0x4C2,
            MOT_GET_SOL_CYCLEPARAMS = 0x4C5,
            MOT_GET_SOL_STATE = 0x4CD,
            MOT_GET_SOL_INTERLOCK_MODE = 0x4C8,
            // Piezo Messages
            PZ_GET_POSCONTROLMODE = 0x642,
            PZ_GET_OUTPUTVOLTS = 0x645,
            PZ_GET_OUTPUTPOS = 0x648,
            PZ_GET_INPUTVOLTSSRC = 0x654,
            PZ_GET_PICONSTS = 0x657,
            PZ_GET_STATUSBITS = 0x65C,
            PZ_GET_STATUSUPDATE = 0x661,
            PZ_GET_PPCSTATUSUPDATE = 0x669,
            PZ_GET_OUTPUTLUT = 0x702,
            PZ_GET_OUTPUTLUTPARAMS = 0x705,
            PZ_GET_MAXTRAVEL = 0x651,
            PZ_GET_IOSETTINGS = 0x672,
            PZ_GET_OUTPUTMAXVOLTS = 0x682,
            PZ_GET_TPZ_DISPSETTINGS = 0x7D3,
            PZ_GET_TPZ_IOSETTINGS = 0x7D6,
            PZ_GET_TPZ_SLEWRATES = 0x685,
            PZ_GET_TSG_IOSETTINGS = 0x7DC,
            PZ_GET_TSG_READING = 0x7DE,
            /// <summary>
            /// K Devices
            /// </summary>
            KPZ_GET_MMIPARAMS = 0x7F2,
            KPZ_GET_TRIGCONFIG = 0x7F5,
            KSG_GET_MMIPARAMS = 0x7F8,
            KSG_GET_TRIGCONFIG = 0x7FB,
            // Closed Loop Messages
            PPC_GET_PIDCONSTS = 0x692,
            PPC_GET_NOTCHPARS = 0x695,
            PPC_GET_IO = 0x698,
            PZ_GET_PIDCRITERIA = 0x69A,
            // TNA Messages
            PZ_GET_NTCHANNELS = 0x602,
            PZ_GET_NTMODE = 0x605,
            PZ_GET_NTTRACKTHRESHOLD = 0x608,
            PZ_GET_NTCIRCHOMEPOS = 0x611,
            PZ_GET_NTCIRCCENTERPOS = 0x614,
            PZ_GET_NTCIRCPARAMS = 0x620,
            PZ_GET_NTCIRCDIALUT = 0x623,
            PZ_GET_NTPHASECOMPPARAMS = 0x628,
            PZ_GET_NTTIARANGEPARAMS = 0x632,
            PZ_GET_NTGAINPARAMS = 0x635,
            PZ_GET_NTTIALPFILTERPARAMS = 0x638,
            PZ_GET_NTTIAREADING = 0x63A,
            PZ_GET_NTFEEDBACKSRC = 0x63D,
            PZ_GET_NTSTATUSBITS = 0x63F,
            PZ_GET_NTSTATUSUPDATE = 0x665,
            NT_GET_TNA_DISPSETTINGS = 0x7EA,
            NT_GET_TNA_IOSETTINGS = 0x7ED,
            /// KNA Quad Cell
            KNT_GET_KNA_MMIPARAMS = 0x68C,
            KNT_GET_KNA_TRIGIOPARAMS = 0x68F,
            KPZ_GET_NTTIALPFILTERCOEFS = 0x689,
            // Laser Act packets
            LA_GET_PARAMS = 0x802,
            LA_GET_STATUSUPDATE = 0x821,
            LAD_GET_MAX_CURRENT_DIGPOT = 0x819,
            LAD_GET_STATUSUPDATE = 0x826,
            // Encoders
            ENC_GET_POSITION = 0x3A2,
            ENC_GET_DISPLAY_PARAMS = 0x3A5,
            /// <summary>
            /// One above ENC_CALIBRATE 0x3A6, which has that same value in both Requests and
            /// Setters.
            /// </summary>
            ENC_CALIBRATED = 0x3A7,
            ENC_GET_STATUSUPDATE = 0x3A9,
            // MX Quad packets
            QUAD_GET_PARAMS = 0x872,
            QUAD_GET_STATUSUPDATE = 0x881,
            // TEC packets
            TEC_GET_PARAMS = 0x842,
            TEC_GET_STATUSUPDATE = 0x861,
            // PMD stage packets
            PZMOT_GET_PARAMS = 0x8C2,
            PZMOT_GET_STATUSUPDATE = 0x8E1,

            /// <summary>
            /// Polarizer Messages
            /// </summary>
            POL_GET_POLPARAMS = 0x532,
            MOT_GET_LCDMOVEPARAMS = 0x548,
            MOT_GET_LCDDISPLAYPARAMS = 0x545,
            /// <summary>
            /// Getter slots of the move-synch triples: 0xA02 here and MOT_GET_MOVESYNCHPARAMS 0xA05
            /// next.
            /// </summary>
            MOT_GET_MOVESYNCHARRAY = 0xA02,
            MOT_GET_MOVESYNCHPARAMS = 0xA05,

            /// <summary>
            /// Completes set 0x260, request 0x261, this 0x262. MOD_GET_IOCONFIG 0x265,
            /// MOD_GET_AUXIOCONFIG 0x268 and MOT_GET_POSTRIGENSTATE 0x274 follow the same spacing
            /// with their Setters and Requests members.
            /// </summary>
            MOT_GET_TRIGGERIOCONFIG = 0x262,
            MOT_GET_POSTRIGENSTATE = 0x274,
            MOD_GET_IOCONFIG = 0x265,
            MOD_GET_AUXIOCONFIG = 0x268,
            MOD_GET_ANALOGMONITORCONFIG = 0x271,
            MOT_GET_RASTERMOVEPARAMS = 0xA12,
            // Other names the simulators use: aliases of the IDs above, and IDs from 0xB00 on in set, request, get order
            RESERVED_22 = 0x22,
            /// <summary>
            /// Same number as Responses.MOT_MOVE_HOMED, which is int-backed, so comparing the two
            /// needs a cast such as (int)Getters.MOT_MOVE_HOMED.
            /// </summary>
            MOT_MOVE_HOMED = 0x444,
            ENC_GET_CALIBRATION_PARAMS = 0xB02,
            ENC_GET_PPU = 0xB05,
            ENC_GET_RESOLUTION = 0xB08,
            GDU_controller_time_utc_Message = 0xB0B,
            /// <summary>
            /// The block from ENC_GET_CALIBRATION_PARAMS on advances in steps of three, with each
            /// getter in the last slot. SET_DEVICEUNITS is 0xB0C, REQ_DEVICEUNITS 0xB0D and this
            /// 0xB0E. ENC_SET_RESOLUTION 0xB06, ENC_REQ_RESOLUTION 0xB07 and ENC_GET_RESOLUTION
            /// 0xB08 follow the same pattern.
            /// </summary>
            GET_DEVICEUNITS = 0xB0E,
            HAPT_OptionsGet = 0xB11,
            HW_GET_MMI_PARAMS = 0xB14,
            HW_REQ_HARDWARE_TYPE = 0xB17,
            HW_REQ_RACK_STATUS = 0xB1A,
            HW_TRIGGERCONFIGURATION_GET = 0xB1D,
            LAD_GET_CALIBPOSITION = 0xB20,
            LAD_GET_LASERSTATUS = 0xB23,
            LAD_GET_STATUSBITS = 0xB26,
            LAD_REQ_MAX_CURRENT_ADJUST = 0xB29,
            LA_GET_4TSUPPLYSETTINGS = 0xB2C,
            LA_GET_HWTYPE = 0xB2F,
            LA_GET_LASERSTATUS = 0xB32,
            LCD_PORTCFGGetStatus = 0xB35,
            MOT_ENGAGE_MOVE_INTERLOCKS_EX = 0xB38,
            MOT_GET_BACKLASH = 0xB3B,
            MOT_GET_DCSTATUSBITS = 0xB3E,
            MOT_GET_INPUTTRIGGERCONFIG = 0xB41,
            MOT_GET_IOSETTINGS = 0xB44,
            MOT_GET_JOGPARAMS_BLASH = 0xB47,
            MOT_GET_KCUBEBNCVOLTAGELIMITS = 0xB4A,
            MOT_GET_KCUBEDCSTATUS = 0xB4D,
            MOT_GET_LCDDISPLAYMOVEPARAMS = 0xB50,
            MOT_GET_LINEARENCODERCONFIGPARAMS = 0xB53,
            MOT_GET_MOTOROUTPUTSTATE = 0xB56,
            MOT_GET_PMDSTAGEID = 0xB59,
            MOT_GET_SOL_INTERLOCK = 0xB5C,
            MOT_GET_SOL_STATEBITS = 0xB5F,
            MOT_GET_SOL_STATUS = 0xB62,
            MOT_GET_SOL_TRIGGER = 0xB65,
            MOT_GET_STAGEPARAMS = 0xB68,
            MOT_GET_STEPCONFIG = 0xB6B,
            MOT_GET_STEPSPERREV = 0xB6E,
            /// <summary>
            /// MOT_GET_TRIGGERCONFIG and MOT_REQ_TRIGGERCONFIG are both 0xB71 here, while
            /// Requests.MOT_REQ_TRIGGERCONFIG is 0xB70 and Setters.MOT_SET_TRIGGERCONFIG is 0xB6F.
            /// </summary>
            MOT_GET_TRIGGERCONFIG = 0xB71,
            MOT_REQ_TRIGGERCONFIG = 0xB71,
            /// <summary>
            /// Four names share 0xB74. The matching request is 0xB73 and the setter 0xB72, and each
            /// of those also has two names.
            /// </summary>
            MOT_GET_TRIGGERPARAMS = 0xB74,
            MOT_GET_TRIGGER_PARAMS = 0xB74,
            MOT_GET_TRIGPARAMS = 0xB74,
            MOT_REQ_TRIGGERPARAMS = 0xB74,
            MOT_GET_TSCHSTATUS = 0xB77,
            MOT_GET_VELPARAMSEXT = 0xB7A,
            MOT_LCDParmsRequest = 0xB7D,
            MOT_REQ_STEPPERSTATUS = 0xB80,
            NCP_GET_NOTCH_PARAMS = 0xB83,
            NT_GET_HOME = 0xB86,
            NT_GET_NT_LOWPASS_FILTER = 0xB89,
            NT_GET_NT_OUTPUT = 0xB8C,
            NT_GET_NT_VOLTAGEOUT = 0xB8F,
            NT_GET_TIAGAIN = 0xB92,
            OPT_PORTCFGGetStatus = 0xB95,
            PPC_GET_CLOSEDLOOPSTATUS = 0xB98,
            PPC_GET_CLOSEDLOOPSTATUS_3 = 0xB9B,
            PPC_GET_STATUS_BITS = 0xB9E,
            PZMOT_GET_DRIVEOUTPUTPOLARITY = 0xBA1,
            PZMOT_GET_JOGSTEPSIZES = 0xBA4,
            PZMOT_GET_STAGEAXISPARAMS = 0xBA7,
            PZMOT_GET_UALLOC = 0xBAA,
            PZSTAGE_GET_PIEZOYSTATUSBITS_RPT = 0xBAD,
            PZSTAGE_GET_PIEZOYSTATUSUPDATE_RPT = 0xBB0,
            PZSTAGE_GET_PIEZOY_RPT = 0xBB3,
            PZSTAGE_GET_PINDIRN = 0xBB6,
            PZSTAGE_GET_TRIGSELECT = 0xBB9,
            PZSTAGE_IOSETY_GET_INPUTVOLTSSCALE_RPT = 0xBBC,
            PZSTAGE_IOSETY_GET_OUTPUTVOLTSSCALE_RPT = 0xBBF,
            PZS_GET_FEEDBACKLOOPPARAMS = 0xBC2,
            PZS_GET_OUTPUTMAXTRAVEL = 0xBC5,
            PZS_GET_POSITIONFEEDBACKSOURCE = 0xBC8,
            PZS_GET_TRACKINGPARAMS = 0xBCB,
            PZ_BOWCORRECTION = 0xBCE,
            PZ_GET_CONTROLMODE = 0xBD1,
            PZ_GET_DCLOOPPARAMS = 0xBD4,
            PZ_GET_EEPROMPARAMS = 0xBD7,
            PZ_GET_KPIEZOPOSITION = 0xBDA,
            PZ_GET_LOOPPARAMS = 0xBDD,
            PZ_GET_LPFILTER = 0xBE0,
            PZ_GET_LUTVALUETYPE = 0xBE3,
            PZ_GET_MAXDACVALUE = 0xBE6,
            /// <summary>
            /// The GET and REQ names both mean 0xBE9 in this enum.
            /// </summary>
            PZ_GET_NANOTRAKSTATUSUPDATEUSB = 0xBE9,
            PZ_REQ_NANOTRAKSTATUSUPDATEUSB = 0xBE9,
            PZ_GET_NTDCSIGNALS = 0xBEC,
            PZ_GET_NUMCHANNELS = 0xBEF,
            PZ_GET_OUTPUTLUTVALUE = 0xBF2,
            PZ_GET_OUTPUTPOSSTEPS = 0xBF5,
            PZ_GET_PIEZOCONNECT = 0xBF8,
            PZ_GET_PIEZOCTLPARAMS = 0xBFB,
            PZ_GET_PIEZOVOLTS = 0xBFE,
            PZ_GET_POSCONSTS_detVMaxDispFUllScale = 0xC01,
            PZ_GET_POSLOOPDISPLAYPARAMS = 0xC04,
            PZ_GET_PPC_IO_SETTINGS = 0xC07,
            PZ_GET_SETTINGS = 0xC0A,
            PZ_GET_SOFTLIMITS = 0xC0D,
            PZ_GET_STAGETRIGCFG = 0xC10,
            PZ_GET_STRAIN_TRIG = 0xC13,
            PZ_GET_TPZ_DISPSTATUS = 0xC16,
            PZ_GET_TPZ_HUBPARAMSEX = 0xC19,
            PZ_GET_TPZ_STATUSBITS = 0xC1C,
            PZ_GET_TSG_CONFIGPARAMS = 0xC1F,
            PZ_GET_TSG_DISPLAYSETTINGS = 0xC22,
            PZ_GET_TSG_REFERENCE = 0xC25,
            PZ_GET_VOLTLOOPDISPLAYPARAMS = 0xC28,
            PZ_GET_ZERO = 0xC2B,
            PZ_INNERPROPORTIONALGAIN = 0xC2E,
            PZ_OUTPUTLUTSTATLOOPPARAMS = 0xC31,
            PZ_POSITIONCONTROLLOOPPARAMS = 0xC34,
            PZ_SELECT_TPZ_MATERIAL = 0xC37,
            RACK_GET_STATUS_BITS = 0xC3A,
            REQ_BRUSHLESSPARAMS = 0xC3D,
            RSJOY_GetIdent = 0xC40,
            SC_GET_STEPPERSTATUS = 0xC43,
            SC_GET_STEPPERSTATUSUPDATE = 0xC46,
            SD_GET_OPERATINGMODE = 0xC49,
            TDC_GET_TRIGGER = 0xC4C,
            TEC_GET_DISABLE = 0xC4F,
            TEC_GET_DISPLAYINTENSITY = 0xC52,
            TIA_GET_HVGAIN = 0xC55,
            TLI_GETCLIENTLOGIN = 0xC58,
            TLI_GETCLIENTNUMREQS = 0xC5B,
            TLI_GETLEDSPEED = 0xC5E,
            TLI_GETMODULEEXIST = 0xC61,
            TLI_GETMZ604INTERLOCK = 0xC64,
            TLI_GET_HWLIMSWITCHES = 0xC67,
            TSG_GET_MAX_TRAVEL = 0xC6A,
            TSG_GET_READING = 0xC6D,
            TSG_GET_TRAVEL_RANGE = 0xC70,
            TSG_MAX_SUPPORTED_POINTS = 0xC73,
            TSG_SET_AVAILABLE_CHANNELS = 0xC76,
            /// <summary>
            /// Zero is also reachable as DUMMY_COMMAND and NONE below. It is default(Getters), so
            /// an unset Getters field equals all three.
            /// </summary>
            NULL = 0,
            DUMMY_COMMAND = NULL,
            /// <summary>
            /// Aliases from here take their targets' values at compile time, so changing a target's
            /// number moves its aliases with it. C# rejects two case labels with the same constant,
            /// so a switch over Getters can list a target or one of its aliases, not both.
            /// </summary>
            ENC_GET_DIGOUTPUTS = TLI_GET_DIGOUTPUTS,
            /// <summary>
            /// Here ENC_SET_DISPLAY_PARAMS equals ENC_GET_DISPLAY_PARAMS, 0x3A5. The same name is
            /// 0x3A4 in Requests and 0x3A3 in Setters, which are the other two slots of the triple.
            /// </summary>
            ENC_SET_DISPLAY_PARAMS = ENC_GET_DISPLAY_PARAMS,
            KPZ_GET_KCUBEMMIPARAMS = KPZ_GET_MMIPARAMS,
            KPZ_GET_KCUBETRIGIOCONFIG = KPZ_GET_TRIGCONFIG,
            KSG_GET_KCUBEMMIPARAMS = KSG_GET_MMIPARAMS,
            KSG_GET_KCUBETRIGIOCONFIG = KSG_GET_TRIGCONFIG,
            MGMSG_HW_GET_INFO = TLI_GET_INFO,
            MGMSG_MOT_GET_DCSTATUSUPDATE = MOT_GET_DCSTATUSUPDATE,
            MGMSG_MOT_GET_ENABLESTATE = TLI_GET_CHANNELENABLE,
            MGMSG_MOT_GET_HOMEPARAMS = MOT_GET_HOMEPARAMS,
            MGMSG_MOT_GET_JOGPARAMS = MOT_GET_JOGPARAMS,
            MGMSG_MOT_GET_MMIPARAMS = MGMSG_MOT_GET_KCUBEMMIPARAMS,
            MGMSG_MOT_GET_MOVERELPARAMS = MOT_GET_MOVERELPARAMS,
            MGMSG_MOT_GET_POTPARAMS = MOT_GET_POTPARAMS,
            MGMSG_MOT_GET_POWERPARAMS = MOT_GET_POWERPARAMS,
            MGMSG_MOT_GET_VELPARAMS = MOT_GET_VELPARAMS,
            MOD_CHAN_ENABLE_STATE = TLI_GET_CHANNELENABLE,
            MOD_GET_CHANENABLESTATE = TLI_GET_CHANNELENABLE,
            MOD_GET_DIGOUTPUTS = TLI_GET_DIGOUTPUTS,
            MOT_GET_BOWINDICES = MOT_GET_BOWINDEX,
            MOT_GET_CHANNELENABLESTATE = TLI_GET_CHANNELENABLE,
            MOT_GET_CURRENTLOOPPARAMS = MOT_GET_PMDCURRENTLOOPPARAMS,
            MOT_GET_JOYSTICKPARAMS = MOT_GET_PMDJOYSTICKPARAMS,
            MOT_GET_KCUBEMMIPARAMS = MGMSG_MOT_GET_KCUBEMMIPARAMS,
            MOT_GET_KCUBETRIGIOCONFIG = MGMSG_MOT_GET_KCUBETRIGCONFIG,
            MOT_GET_LIMSWITCHPARAMS = MOT_GET_LIMITSWITCHPARAMS,
            MOT_GET_MMIPARAMS = MGMSG_MOT_GET_KCUBEMMIPARAMS,
            MOT_GET_MOTOROUTPUTPARAMS = MOT_GET_PMDMOTOROUTPUTPARAMS,
            MOT_GET_POLPARAMS = POL_GET_POLPARAMS,
            MOT_GET_POSITIONLOOPPARAMS = MOT_GET_PMDPOSITIONLOOPPARAMS,
            MOT_GET_PROFILEMODEPARAMS = MOT_GET_PMDPROFILEMODEPARAMS,
            MOT_GET_SETTLEDCURRENTLOOPPARAMS = MOT_GET_PMDSETTLEDCURRENTLOOPPARAMS,
            MOT_GET_SOL_INTERLOCKMODE = MOT_GET_SOL_INTERLOCK_MODE,
            MOT_GET_SOL_OPERMODE = MOT_GET_SOL_OPERATINGMODE,
            MOT_GET_STAGEAXISPARAMS = MOT_GET_PMDSTAGEAXISPARAMS,
            MOT_GET_TRACKSETTLEPARAMS = MOT_GET_PMDTRACKSETTLEPARAMS,
            MOT_GET_TRIG = MOT_GET_TRIGGER,
            MOT_GET_TRIGIOCONFIG = MGMSG_MOT_GET_TRIGIOCONFIG,
            MOT_REQ_BUTTONPARAMS = MOT_GET_BUTTONPARAMS,
            MOT_REQ_CHANENABLESTATE = TLI_GET_CHANNELENABLE,
            MOT_REQ_DCSTATUSUPDATE = MOT_GET_DCSTATUSUPDATE,
            MOT_REQ_ENCCOUNTER = MOT_GET_ENCCOUNTER,
            MOT_REQ_JOYSTICKPARAMS = MOT_GET_PMDJOYSTICKPARAMS,
            MOT_REQ_MMIPARAMS = MGMSG_MOT_GET_KCUBEMMIPARAMS,
            MOT_REQ_POSCOUNTER = MOT_GET_POSCOUNTER,
            MOT_REQ_POTPARAMS = MOT_GET_POTPARAMS,
            MOT_REQ_STATUSBITS = MOT_GET_STATUSBITS,
            NONE = NULL,
            PZ_GET_KCUBEMMIPARAMS = KPZ_GET_MMIPARAMS,
            PZ_GET_KCUBETRIGIOCONFIG = KPZ_GET_TRIGCONFIG,
            PZ_GET_MAXOUTVOLTS = PZ_GET_OUTPUTMAXVOLTS,
            PZ_GET_MMIPARAMS = KPZ_GET_MMIPARAMS,
            PZ_GET_MMI_PARAMS = KPZ_GET_MMIPARAMS,
            PZ_GET_NTCIRCCENTREPOS = PZ_GET_NTCIRCCENTERPOS,
            PZ_GET_NTCIRCDIAELUT = PZ_GET_NTCIRCDIALUT,
            PZ_GET_NTTIAREADINGS = PZ_GET_NTTIAREADING,
            PZ_GET_OUTPUTLUTIPARAMS = PZ_GET_OUTPUTLUTPARAMS,
            /// <summary>
            /// Aliases PPC_GET_PIDCONSTS, 0x692, one above Requests.PPC_REQ_PIDCONSTS 0x691.
            /// </summary>
            PZ_GET_PIDCONSTS = PPC_GET_PIDCONSTS,
            PZ_GET_POSOUTPUT = PZ_GET_OUTPUTPOS,
            PZ_GET_PZSTATUSBITS = PZ_GET_STATUSBITS,
            PZ_REQ_OUTPUTVOLTAGE = PZ_GET_OUTPUTVOLTS,
            TBD_GET_ENABLESTATE = TLI_GET_CHANNELENABLE,
            TLI_HW_INFO = TLI_GET_INFO,
        }
        /// <summary>
        /// Model categories numbered 0 to 4 without gaps. BENCHTOP is 0, which is also what an
        /// unset ModelTypes field holds.
        /// </summary>
        public enum ModelTypes : ushort
        {
            BENCHTOP = 0,
            TCUBE = 1,
            OTHER = 2,
            // Model types the piezo and polarizer devices use
            PiezoC = 3,
            Polarizer = 4,
        }

        /// <summary>
        /// Motor kinds 0 to 2. A zeroed or unset MotorTypes value reads as STEPPER_MOTOR, since no
        /// member marks an unknown kind.
        /// </summary>
        public enum MotorTypes : ushort
        {
            STEPPER_MOTOR = 0,
            DC_MOTOR = 1,
            BRUSHLESS_MOTOR = 2
        }

        /// <summary>
        /// IDs of request messages, normally one above the Setters member and one below the Getters
        /// member. For example, MOT_SET_VELPARAMS is 0x413, MOT_REQ_VELPARAMS 0x414 and
        /// MOT_GET_VELPARAMS 0x415. NULL is 0 and is default(Requests).
        /// </summary>
        public enum Requests : ushort
        {
            TLI_REQ_CHANNELENABLE = 0x211,
            /// <summary>
            /// Hardware Messages
            /// </summary>
            TLI_REQ_INFO = 0x5,
            TLI_REQ_DEVPARAMS = 0x15,
            TLI_REQ_DIGOUTPUTS = 0x214,
            TLI_REQ_RACKDIGOUTPUTS = 0x229,
            TLI_REQ_HUBBAY = 0x65,  //To be depreciated. Is just a placeholder in Kinesis.
            TLI_REQ_MMILOCK = 0x251,
            // Motor Mesages
            MOT_REQ_POSCOUNTER = 0x411,
            MOT_REQ_ENCCOUNTER = 0x40A,
            MOT_REQ_VELPARAMS = 0x414,
            MOT_REQ_JOGPARAMS = 0x417,
            MOT_REQ_ADCINPUTS = 0x42B,
            MOT_REQ_POWERPARAMS = 0x427,
            MOT_REQ_GENMOVEPARAMS = 0x43B,
            MOT_REQ_MOVERELPARAMS = 0x446,
            MOT_REQ_MOVEABSPARAMS = 0x451,
            MOT_REQ_HOMEPARAMS = 0x441,
            MOT_REQ_LIMITSWITCHPARAMS = 0x424,
            MOT_REQ_BOWINDEX = 0x4F5,
            MOT_REQ_DCPIDPARAMS = 0x4A1,
            MOT_REQ_AVMODES = 0x4B4,
            MOT_REQ_POTPARAMS = 0x4B1,
            MOT_REQ_BUTTONPARAMS = 0x4B7,
            MOT_REQ_PMDPOSITIONLOOPPARAMS = 0x4D8,
            MOT_REQ_PMDMOTOROUTPUTPARAMS = 0x4DB,
            MOT_REQ_PMDTRACKSETTLEPARAMS = 0x4E1,
            MOT_REQ_PMDPROFILEMODEPARAMS = 0x4E4,
            MOT_REQ_PMDJOYSTICKPARAMS = 0x4E7,
            MOT_REQ_PMDCURRENTLOOPPARAMS = 0x4D5,
            MOT_REQ_PMDSETTLEDCURRENTLOOPPARAMS = 0x4EA,
            MOT_REQ_PMDSTAGEAXISPARAMS = 0x4F1,
            /// <summary>
            /// Request 0x480 precedes Getters.MOT_GET_STATUSUPDATE 0x481, and the alias
            /// MGMSG_MOT_REQ_STATUSUPDATE below maps to 0x480 as well.
            /// </summary>
            MOT_REQ_STATUSUPDATE = 0x480,
            MOT_REQ_DCSTATUSUPDATE = 0x490,
            MOT_REQ_STATUSBITS = 0x429,
            MOT_REQ_TRIGGER = 0x501,
            MOT_REQ_PID_LOOP_PARAMS = 0x52A,
            MGMSG_MOT_REQ_KCUBEMMIPARAMS = 0x521,
            MGMSG_MOT_REQ_KCUBETRIGCONFIG = 0x524,
            MGMSG_MOT_REQ_KCUBEPOSTRIGPARAMS = 0x527,
            MGMSG_MOT_REQ_TRIGIOCONFIG = 0x531,
            MOT_REQ_LINEARENCODERRESOLUTION = 0x541,
            MOT_REQ_SCANPARAMS = 0x551,
            MOT_REQ_MFF_OPERPARAMS = 0x511,
            MOT_REQ_SOL_OPERATINGMODE = 0x4C1,
            MOT_REQ_SOL_CYCLEPARAMS = 0x4C4,
            MOT_REQ_SOL_STATE = 0x4CC,
            MOT_REQ_SOL_INTERLOCK_MODE = 0x4C7,
            // Piezo Messages
            PZ_REQ_POSCONTROLMODE = 0x641,
            PZ_REQ_OUTPUTVOLTS = 0x644,
            PZ_REQ_OUTPUTPOS = 0x647,
            PZ_REQ_INPUTVOLTSSRC = 0x653,
            PZ_REQ_PICONSTS = 0x656,
            PZ_REQ_STATUSBITS = 0x65B,
            PZ_REQ_OUTPUTLUT = 0x701,
            PZ_REQ_OUTPUTLUTPARAMS = 0x704,
            PZ_REQ_MAXTRAVEL = 0x650,
            PZ_REQ_IOSETTINGS = 0x671,
            PZ_REQ_OUTPUTMAXVOLTS = 0x681,
            PZ_REQ_STATUSUPDATE = 0x660,
            PZ_REQ_PPCSTATUSUPDATE = 0x668,
            PZ_REQ_TPZ_DISPSETTINGS = 0x7D2,
            PZ_REQ_TPZ_IOSETTINGS = 0x7D5,
            PZ_REQ_TPZ_SLEWRATES = 0x684,
            PZ_REQ_TSG_IOSETTINGS = 0x7DB,
            PZ_REQ_TSG_READING = 0x7DD,
            /// <summary>
            /// K Devices
            /// </summary>
            KPZ_REQ_MMIPARAMS = 0x7F1,
            KPZ_REQ_TRIGCONFIG = 0x7F4,
            KSG_REQ_MMIPARAMS = 0x7F7,
            KSG_REQ_TRIGCONFIG = 0x7FA,
            // Closed Loop Messages
            PPC_REQ_PIDCONSTS = 0x691,
            PPC_REQ_NOTCHPARS = 0x694,
            PPC_REQ_IO = 0x697,
            PZ_REQ_PIDCRITERIA = 0x699,
            // TNA Messages
            PZ_REQ_NTCHANNELS = 0x601,
            PZ_REQ_NTMODE = 0x604,
            PZ_REQ_NTTRACKTHRESHOLD = 0x607,
            PZ_REQ_NTCIRCHOMEPOS = 0x610,
            PZ_REQ_NTCIRCCENTERPOS = 0x613,
            PZ_REQ_NTCIRCPARAMS = 0x619,
            PZ_REQ_NTCIRCDIALUT = 0x622,
            PZ_REQ_NTPHASECOMPPARAMS = 0x627,
            PZ_REQ_NTTIARANGEPARAMS = 0x631,
            PZ_REQ_NTGAINPARAMS = 0x634,
            PZ_REQ_NTTIALPFILTERPARAMS = 0x637,
            PZ_REQ_NTTIAREADING = 0x639,
            PZ_REQ_NTFEEDBACKSRC = 0x63C,
            PZ_REQ_NTSTATUSBITS = 0x63E,
            PZ_REQ_NTSTATUSUPDATE = 0x664,
            /// <summary>
            /// TNA
            /// </summary>
            NT_REQ_TNA_DISPSETTINGS = 0x7E9,
            NT_REQ_TNA_IOSETTINGS = 0x7EC,
            KNT_REQ_KNA_MMIPARAMS = 0x68B,
            KNT_REQ_KNA_TRIGIOPARAMS = 0x68E,
            /// <summary>
            /// 0x688 sits between Setters.KPZ_SET_NTTIALPFILTERCOEFS 0x687 and
            /// Getters.KPZ_GET_NTTIALPFILTERCOEFS 0x689. The KNT members above cover 0x68A to 0x68F
            /// with the same spacing.
            /// </summary>
            KPZ_REQ_NTTIALPFILTERCOEFS = 0x688,
            // Laser Act packets
            LA_REQ_PARAMS = 0x801,
            LA_REQ_STATUSUPDATE = 0x820,
            LAD_REQ_MAX_CURRENT_DIGPOT = 0x818,
            LAD_REQ_STATUSUPDATE = 0x825,
            // Encoders
            ENC_REQ_POSITION = 0x3A1,
            ENC_REQ_DISPLAY_PARAMS = 0x3A4,
            ENC_CALIBRATE = 0x3A6,
            ENC_REQ_STATUSUPDATE = 0x3A8,
            // MX Quad packets
            QUAD_REQ_PARAMS = 0x871,
            QUAD_REQ_STATUSUPDATE = 0x880,
            // TEC packets
            TEC_REQ_PARAMS = 0x841,
            TEC_REQ_STATUSUPDATE = 0x860,
            // PMD stage packets
            PZMOT_REQ_PARAMS = 0x8C1,
            PZMOT_REQ_STATUSUPDATE = 0x8E0,

            /// <summary>
            /// Polarizer Messages
            /// </summary>
            POL_REQ_POLPARAMS = 0x531,
            MOT_REQ_LCDMOVEPARAMS = 0x547,
            MOT_REQ_LCDDISPLAYPARAMS = 0x544,
            MOT_REQ_MOVESYNCHARRAY = 0xA01,
            MOT_REQ_MOVESYNCHPARAMS = 0xA04,
            MOT_REQ_TRIGGERIOCONFIG = 0x261,
            MOT_REQ_POSTRIGENSTATE = 0x273,
            MOD_REQ_IOCONFIG = 0x264,
            MOD_REQ_AUXIOCONFIG = 0x267,
            MOD_REQ_ANALOGMONITORCONFIG = 0x270,
            MOT_REQ_RASTERMOVEPARAMS = 0xA11,
            // Other names the simulators use: aliases of the IDs above, and IDs from 0xB00 on in set, request, get order
            ENC_REQ_RESOLUTION = 0xB07,
            REQ_DEVICEUNITS = 0xB0D,
            LAD_REQ_CALIBPOSITION = 0xB1F,
            /// <summary>
            /// Goes by value, not name: 0xB28 is the middle slot between
            /// Setters.LAD_SET_MAX_CURRENT_ADJUST 0xB27 and Getters.LAD_REQ_MAX_CURRENT_ADJUST
            /// 0xB29. So this GET-named member holds the request value, and the REQ-named member in
            /// Getters holds the getter value.
            /// </summary>
            LAD_GET_MAX_CURRENT_ADJUST = 0xB28,
            LA_REQ_4TSUPPLYSETTINGS = 0xB2B,
            MOT_REQ_IOSETTINGS = 0xB43,
            MOT_REQ_JOGPARAMS_BLASH = 0xB46,
            MOT_REQ_PMDSTAGEID = 0xB58,
            MOT_REQ_SOL_INTERLOCK = 0xB5B,
            MOT_REQ_SOL_STATEBITS = 0xB5E,
            MOT_REQ_SOL_STATUS = 0xB61,
            MOT_REQ_SOL_TRIGGER = 0xB64,
            MOT_REQ_STEPCONFIG = 0xB6A,
            /// <summary>
            /// 0xB70, one below the two Getters names at 0xB71.
            /// </summary>
            MOT_REQ_TRIGGERCONFIG = 0xB70,
            /// <summary>
            /// Both names mean 0xB73.
            /// </summary>
            MOT_REQ_TRIGGERPARAMS = 0xB73,
            MOT_REQ_TRIGGER_PARAMS = 0xB73,
            PPC_REQ_CLOSEDLOOPSTATUS = 0xB97,
            PPC_REQ_STATUS_BITS = 0xB9D,
            PZMOT_REQ_JOGSTEPSIZES = 0xBA3,
            PZSTAGE_REQ_PIEZOYSTATUSBITS_RPT = 0xBAC,
            PZSTAGE_REQ_PIEZOYSTATUSUPDATE_RPT = 0xBAF,
            PZSTAGE_REQ_PIEZOY_RPT = 0xBB2,
            PZSTAGE_REQ_PINDIRN = 0xBB5,
            PZSTAGE_REQ_TRIGSELECT = 0xBB8,
            PZSTAGE_IOSETY_REQ_INPUTVOLTSSCALE_RPT = 0xBBB,
            PZSTAGE_IOSETY_REQ_OUTPUTVOLTSSCALE_RPT = 0xBBE,
            PZS_REQ_FEEDBACKLOOPPARAMS = 0xBC1,
            PZS_REQ_OUTPUTMAXTRAVEL = 0xBC4,
            PZS_REQ_POSITIONFEEDBACKSOURCE = 0xBC7,
            PZS_REQ_TRACKINGPARAMS = 0xBCA,
            PZ_BOWCORRECTIONGET = 0xBCD,
            PZ_REQ_DCLOOPPARAMS = 0xBD3,
            PZ_REQ_EEPROMPARAMS = 0xBD6,
            PZ_REQ_LUTVALUETYPE = 0xBE2,
            PZ_REQ_OUTPUTLUTVALUE = 0xBF1,
            PZ_REQ_PIEZOVOLTS = 0xBFD,
            PZ_REQ_POSLOOPDISPLAYPARAMS = 0xC03,
            PZ_REQ_SOFTLIMITS = 0xC0C,
            PZ_REQ_TSG_REFERENCE = 0xC24,
            PZ_REQ_VOLTLOOPDISPLAYPARAMS = 0xC27,
            PZ_REQ_ZERO = 0xC2A,
            PZ_INNERPROPORTIONALGAINGET = 0xC2D,
            PZ_OUTPUTLUTSTATLOOPPARAMSGET = 0xC30,
            PZ_POSITIONCONTROLLOOPGET = 0xC33,
            PZ_REQ_TPZ_MATERIAL = 0xC36,
            REQ_BRUSHLESSPARAMS = 0xC3C,
            SC_REQ_STEPPERSTATUS = 0xC42,
            SC_REQ_STEPPERSTATUSUPDATE = 0xC45,
            TDC_REQ_TRIGGER = 0xC4B,
            TIA_REQ_HVGAIN = 0xC54,
            TLI_REQCLIENTLOGIN = 0xC57,
            TLI_REQCLIENTNUMREQS = 0xC5A,
            TLI_REQLEDSPEED = 0xC5D,
            TLI_REQMODULEEXIST = 0xC60,
            TLI_REQMZ604INTERLOCK = 0xC63,
            /// <summary>
            /// 0xC78, one above Setters.MOT_SET_EEPROMPARAMS 0xC77, so this GET-named member holds
            /// a request-slot value.
            /// </summary>
            MOT_GET_EEPROMPARAMS = 0xC78,
            MOT_SET_VELPARAMSUPDATE = 0xC7B,
            PZMOT_REQ_POSCOUNTER = 0xC7E,
            /// <summary>
            /// Zero, equal to default(Requests).
            /// </summary>
            NULL = 0,
            /// <summary>
            /// Alias of ENC_REQ_DISPLAY_PARAMS, 0x3A4.
            /// </summary>
            ENC_SET_DISPLAY_PARAMS = ENC_REQ_DISPLAY_PARAMS,
            HW_REQ_KCUBEMMILOCK = TLI_REQ_MMILOCK,
            KPZ_REQ_KCUBEMMIPARAMS = KPZ_REQ_MMIPARAMS,
            KPZ_REQ_KCUBETRIGIOCONFIG = KPZ_REQ_TRIGCONFIG,
            KSG_REQ_KCUBEMMIPARAMS = KSG_REQ_MMIPARAMS,
            KSG_REQ_KCUBETRIGIOCONFIG = KSG_REQ_TRIGCONFIG,
            MGMSG_MOT_REQ_JOGPARAMS = MOT_REQ_JOGPARAMS,
            MGMSG_MOT_REQ_MMIPARAMS = MGMSG_MOT_REQ_KCUBEMMIPARAMS,
            MGMSG_MOT_REQ_MOVERELPARAMS = MOT_REQ_MOVERELPARAMS,
            MGMSG_MOT_REQ_POWERPARAMS = MOT_REQ_POWERPARAMS,
            MGMSG_MOT_REQ_STATUSUPDATE = MOT_REQ_STATUSUPDATE,
            MGMSG_MOT_REQ_VELPARAMS = MOT_REQ_VELPARAMS,
            MOT_REQ_BOWINDICES = MOT_REQ_BOWINDEX,
            MOT_REQ_CURRENTLOOPPARAMS = MOT_REQ_PMDCURRENTLOOPPARAMS,
            MOT_REQ_JOYSTICKPARAMS = MOT_REQ_PMDJOYSTICKPARAMS,
            MOT_REQ_KCUBEMMIPARAMS = MGMSG_MOT_REQ_KCUBEMMIPARAMS,
            MOT_REQ_KCUBETRIGIOCONFIG = MGMSG_MOT_REQ_KCUBETRIGCONFIG,
            MOT_REQ_LIMSWITCHPARAMS = MOT_REQ_LIMITSWITCHPARAMS,
            MOT_REQ_MMIPARAMS = MGMSG_MOT_REQ_KCUBEMMIPARAMS,
            MOT_REQ_MOTOROUTPUTPARAMS = MOT_REQ_PMDMOTOROUTPUTPARAMS,
            MOT_REQ_POLPARAMS = POL_REQ_POLPARAMS,
            MOT_REQ_POSITIONLOOPPARAMS = MOT_REQ_PMDPOSITIONLOOPPARAMS,
            MOT_REQ_PROFILEMODEPARAMS = MOT_REQ_PMDPROFILEMODEPARAMS,
            MOT_REQ_SETTLEDCURRENTLOOPPARAMS = MOT_REQ_PMDSETTLEDCURRENTLOOPPARAMS,
            MOT_REQ_SOL_INTERLOCKMODE = MOT_REQ_SOL_INTERLOCK_MODE,
            MOT_REQ_SOL_OPERMODE = MOT_REQ_SOL_OPERATINGMODE,
            MOT_REQ_STAGEAXISPARAMS = MOT_REQ_PMDSTAGEAXISPARAMS,
            MOT_REQ_TRACKSETTLEPARAMS = MOT_REQ_PMDTRACKSETTLEPARAMS,
            MOT_REQ_TRIG = MOT_REQ_TRIGGER,
            /// <summary>
            /// Equals PZ_REQ_OUTPUTVOLTS, 0x644, while Getters.PZ_REQ_OUTPUTVOLTAGE is 0x645, so
            /// the GET and REQ wording runs opposite to the values.
            /// </summary>
            PZ_GET_OUTPUTVOLTAGE = PZ_REQ_OUTPUTVOLTS,
            PZ_REQ_MAXOUTVOLTS = PZ_REQ_OUTPUTMAXVOLTS,
            PZ_REQ_NTCIRCCENTREPOS = PZ_REQ_NTCIRCCENTERPOS,
            PZ_REQ_OUTPUTLUTIPARAMS = PZ_REQ_OUTPUTLUTPARAMS,
            PZ_REQ_POSOUTPUT = PZ_REQ_OUTPUTPOS,
            PZ_REQ_PZSTATUSBITS = PZ_REQ_STATUSBITS,
            TBD_REQ_ENABLESTATE = TLI_REQ_CHANNELENABLE,
        }

        /// <summary>
        /// Response IDs, backed by int rather than ushort, so a ushort ID must be widened or cast
        /// before comparing. No member is 0. Several values sit one above a Commands member, for
        /// example Commands.MOT_MOVE_HOME 0x443 and MOT_MOVE_HOMED 0x444.
        /// </summary>
        public enum Responses : int
        {
            MOT_MOVE_HOMED = 0x444,
            MOT_MOVE_COMPLETED = 0x464,
            MOT_MOVE_STOPPED = 0x466,
            // Laser packets
            LAD_GET_POT_ROTATING = 0x815,
            // MPMD packets
            PZMOT_MOVE_COMPLETED = 0x8D6,
            /// <summary>
            /// Listed after PZMOT_MOVE_COMPLETED 0x8D6 but lower in value; a member's place in the
            /// enum has no effect on its number.
            /// </summary>
            PZMOT_HOME_COMPLETED = 0x8D2,
            PZMOT_MOVE_STOPPED = 0x8D8,

            /// <summary>
            /// 0x61, one above Commands.TLI_REQ_RACK_BAYUSED 0x60.
            /// </summary>
            TLI_GET_RACK_BAYUSED = 0x61,
            KNA_GET_XYSCANLINE = 0x6A1,
        }
        /// <summary>
        /// IDs of set messages, normally one below the matching Requests member. Seven names mean
        /// 0: NULL, DUMMY_COMMAND, NONE, NOT_A_SETTER, None, Not_Available and PZ_NULL. C# treats
        /// NONE and None as distinct identifiers with the same value, and since default(Setters) is
        /// 0, an unset field equals all of them.
        /// </summary>
        public enum Setters : ushort
        {
            /// <summary>
            /// 0x213, followed by Requests.TLI_REQ_DIGOUTPUTS 0x214 and Getters.TLI_GET_DIGOUTPUTS
            /// 0x215.
            /// </summary>
            TLI_SET_DIGOUTPUTS = 0x213,
            TLI_SET_RACKDIGOUTPUTS = 0x218,
            TLI_SET_DEVPARAMS = 0x14,
            TLI_SET_MMILOCK = 0x250,
            // Motor Mesages
            MOT_SET_POSCOUNTER = 0x410,
            MOT_SET_ENCCOUNTER = 0x409,
            MOT_SET_VELPARAMS = 0x413,
            MOT_SET_JOGPARAMS = 0x416,
            MOT_SET_POWERPARAMS = 0x426,
            MOT_SET_GENMOVEPARAMS = 0x43A,
            MOT_SET_MOVERELPARAMS = 0x445,
            MOT_SET_MOVEABSPARAMS = 0x450,
            MOT_SET_HOMEPARAMS = 0x440,
            MOT_SET_LIMITSWITCHPARAMS = 0x423,
            MOT_SET_BOWINDEX = 0x4F4,
            MOT_SET_DCPIDPARAMS = 0x4A0,
            MOT_SET_AVMODES = 0x4B3,
            MOT_SET_POTPARAMS = 0x4B0,
            MOT_SET_BUTTONPARAMS = 0x4B6,
            MOT_SET_PMDPOSITIONLOOPPARAMS = 0x4D7,
            MOT_SET_PMDMOTOROUTPUTPARAMS = 0x4DA,
            MOT_SET_PMDTRACKSETTLEPARAMS = 0x4E0,
            MOT_SET_PMDPROFILEMODEPARAMS = 0x4E3,
            MOT_SET_PMDJOYSTICKPARAMS = 0x4E6,
            MOT_SET_PMDCURRENTLOOPPARAMS = 0x4D4,
            MOT_SET_PMDSETTLEDCURRENTLOOPPARAMS = 0x4E9,
            MOT_SET_PMDSTAGEAXISPARAMS = 0x4F0,
            MOT_SET_TRIGGER = 0x500,
            MOT_SET_PID_LOOP_PARAMS = 0x529,
            /// <summary>
            /// 0x520 opens the triple with Requests 0x521 and Getters 0x522. The KCUBE MMI aliases
            /// in all three enums resolve to these values.
            /// </summary>
            MGMSG_MOT_SET_KCUBEMMIPARAMS = 0x520,
            MGMSG_MOT_SET_KCUBETRIGIOCONFIG = 0x523,
            MGMSG_MOT_SET_KCUBEPOSTRIGPARAMS = 0x526,
            MGMSG_MOT_SET_TRIGIOCONFIG = 0x530,
            MOT_SET_LINEARENCODERRESOLUTION = 0x540,
            MOT_SET_SCANPARAMS = 0x550,
            MOT_SET_MFF_OPERPARAMS = 0x510,
            MOT_SET_SOL_OPERATINGMODE = 0x4C0,
            MOT_SET_SOL_CYCLEPARAMS = 0x4C3,
            MOT_SET_SOL_STATE = 0x4CB,
            // Piezo Messages
            PZ_SET_POSCONTROLMODE = 0x640,
            PZ_SET_OUTPUTVOLTS = 0x643,
            PZ_SET_OUTPUTPOS = 0x646,
            PZ_SET_INPUTVOLTSSRC = 0x652,
            PZ_SET_PICONSTS = 0x655,
            PZ_SET_OUTPUTLUT = 0x700,
            PZ_SET_OUTPUTLUTPARAMS = 0x703,
            PZ_SET_IOSETTINGS = 0x670,
            PZ_SET_OUTPUTMAXVOLTS = 0x680,
            PZ_SET_TPZ_DISPSETTINGS = 0x7D1,
            PZ_SET_TPZ_IOSETTINGS = 0x7D4,
            PZ_SET_TPZ_SLEWRATES = 0x683,
            PZ_SET_TSG_IOSETTINGS = 0x7DA,
            /// <summary>
            /// K Devices
            /// </summary>
            KPZ_SET_MMIPARAMS = 0x7F0,
            KPZ_SET_TRIGCONFIG = 0x7F3,
            KSG_SET_MMIPARAMS = 0x7F6,
            KSG_SET_TRIGCONFIG = 0x7F9,
            // Closed Loop Messages
            PPC_SET_PIDCONSTS = 0x690,
            PPC_SET_NOTCHPARS = 0x693,
            PPC_SET_IO = 0x696,
            PZ_SET_PIDCRITERIA = 0x69B,
            // TNA Messages
            PZ_SET_NTCHANNELS = 0x600,
            PZ_SET_NTTRACKTHRESHOLD = 0x606,
            PZ_SET_NTCIRCHOMEPOS = 0x609,
            PZ_SET_NTCIRCPARAMS = 0x618,
            PZ_SET_NTCIRCDIALUT = 0x621,
            PZ_SET_NTPHASECOMPPARAMS = 0x626,
            PZ_SET_NTTIARANGEPARAMS = 0x630,
            PZ_SET_NTGAINPARAMS = 0x633,
            PZ_SET_NTTIALPFILTERPARAMS = 0x636,
            PZ_SET_NTFEEDBACKSRC = 0x63B,
            /// <summary>
            /// TNA
            /// </summary>
            NT_SET_TNA_DISPSETTINGS = 0x7E8,
            NT_SET_TNA_IOSETTINGS = 0x7EB,
            KNT_SET_KNA_MMIPARAMS = 0x68A,
            KNT_SET_KNA_TRIGIOPARAMS = 0x68D,
            KPZ_SET_NTTIALPFILTERCOEFS = 0x687,
            // Laser Act packets
            LA_SET_PARAMS = 0x800,
            LAD_SET_MAX_CURRENT_DIGPOT = 0x817,
            // Encoders
            ENC_ZERO = 0x3A0,
            ENC_SET_DISPLAY_PARAMS = 0x3A3,
            /// <summary>
            /// Same value, 0x3A6, as Requests.ENC_CALIBRATE.
            /// </summary>
            ENC_CALIBRATE = 0x3A6,
            // MX Quad
            QUAD_SET_PARAMS = 0x870,
            // TEC
            TEC_SET_PARAMS = 0x840,
            // PMD stage packets
            PZMOT_SET_PARAMS = 0x8C0,

            /// <summary>
            /// Polarizer Messages
            /// </summary>
            POL_SET_POLPARAMS = 0x530,
            MOT_SET_LCDMOVEPARAMS = 0x546,
            MOT_SET_LCDDISPLAYPARAMS = 0x543,
            MOT_SET_TRIGGERIOCONFIG = 0x260,
            MOT_SET_POSTRIGENSTATE = 0x272,
            MOD_SET_IOCONFIG = 0x263,
            MOD_SET_AUXIOCONFIG = 0x266,
            MOD_SET_ANALOGMONITORCONFIG = 0x269,
            MOT_SET_RASTERMOVEPARAMS = 0xA10,
            // Other names the simulators use: aliases of the IDs above, and IDs from 0xB00 on in set, request, get order
            TBD_SET_ENABLESTATE = 0x210,
            /// <summary>
            /// Completes the triple with Requests.MOT_REQ_SOL_INTERLOCK_MODE 0x4C7 and
            /// Getters.MOT_GET_SOL_INTERLOCK_MODE 0x4C8.
            /// </summary>
            MOT_SET_SOL_INTERLOCKMODE = 0x4C6,
            /// <summary>
            /// Same value, 0x523, as MGMSG_MOT_SET_KCUBETRIGIOCONFIG; both names give one number.
            /// </summary>
            MOT_SET_KCUBETRIGIOCONFIG = 0x523,
            /// <summary>
            /// 0x64F sits one below Requests.PZ_REQ_MAXTRAVEL 0x650 and two below
            /// Getters.PZ_GET_MAXTRAVEL 0x651. PZ_SET_PZSTATUSBITS 0x65A likewise precedes 0x65B
            /// and 0x65C.
            /// </summary>
            PZ_SET_MAXTRAVEL = 0x64F,
            PZ_SET_PZSTATUSBITS = 0x65A,
            /// <summary>
            /// Starts a run of four: this 0x85F, then Requests.TEC_REQ_STATUSUPDATE 0x860,
            /// Getters.TEC_GET_STATUSUPDATE 0x861 and Commands.TEC_ACK_STATUSUPDATE 0x862.
            /// QUAD_SET_STATUSUPDATE 0x87F does the same with 0x880 to 0x882.
            /// </summary>
            TEC_SET_STATUSUPDATE = 0x85F,
            QUAD_SET_STATUSUPDATE = 0x87F,
            ENC_SET_RESOLUTION = 0xB06,
            SET_DEVICEUNITS = 0xB0C,
            LAD_SET_MAX_CURRENT_ADJUST = 0xB27,
            MOT_SET_IOSETTINGS = 0xB42,
            MOT_SET_JOGPARAMS_BLASH = 0xB45,
            MOT_SET_PMDSTAGEID = 0xB57,
            MOT_SET_SOL_STATEBITS = 0xB5D,
            MOT_SET_STEPCONFIG = 0xB69,
            MOT_SET_TRIGGERCONFIG = 0xB6F,
            /// <summary>
            /// Both names mean 0xB72.
            /// </summary>
            MOT_SET_TRIGGERPARAMS = 0xB72,
            MOT_SET_TRIGGER_PARAMS = 0xB72,
            PZSTAGE_SET_PIEZOYSTATUSBITS_RPT = 0xBAB,
            PZSTAGE_SET_PIEZOYSTATUSUPDATE_RPT = 0xBAE,
            PZSTAGE_SET_PIEZOY_RPT = 0xBB1,
            PZSTAGE_SET_PINDIRN = 0xBB4,
            PZSTAGE_SET_TRIGSELECT = 0xBB7,
            PZSTAGE_IOSETY_SET_INPUTVOLTSSCALE_RPT = 0xBBA,
            PZSTAGE_IOSETY_SET_OUTPUTVOLTSSCALE_RPT = 0xBBD,
            PZS_SET_FEEDBACKLOOPPARAMS = 0xBC0,
            PZS_SET_POSITIONFEEDBACKSOURCE = 0xBC6,
            PZS_SET_TRACKINGPARAMS = 0xBC9,
            PZ_BOWCORRECTIONSET = 0xBCC,
            PZ_SET_DCLOOPPARAMS = 0xBD2,
            /// <summary>
            /// PZ_REQ_EEPROMPARAMS 0xBD6 and PZ_GET_EEPROMPARAMS 0xBD7 follow this value.
            /// </summary>
            PZ_SET_EEPROMPARAMS = 0xBD5,
            PZ_SET_LUTVALUETYPE = 0xBE1,
            PZ_SET_OUTPUTLUTVALUE = 0xBF0,
            PZ_SET_PIEZOVOLTS = 0xBFC,
            PZ_SET_POSLOOPDISPLAYPARAMS = 0xC02,
            PZ_SET_TSG_REFERENCE = 0xC23,
            PZ_SET_VOLTLOOPDISPLAYPARAMS = 0xC26,
            /// <summary>
            /// Followed by Requests.PZ_REQ_ZERO 0xC2A and Getters.PZ_GET_ZERO 0xC2B.
            /// </summary>
            PZ_SET_ZERO = 0xC29,
            PZ_INNERPROPORTIONALGAINSET = 0xC2C,
            PZ_OUTPUTLUTSTATLOOPPARAMSSET = 0xC2F,
            PZ_POSITIONCONTROLLOOPSET = 0xC32,
            SET_BRUSHLESSPARAMS = 0xC3B,
            SC_SET_STEPPERSTATUS = 0xC41,
            SC_SET_STEPPERSTATUSUPDATE = 0xC44,
            TDC_SET_TRIGGER = 0xC4A,
            TIA_SET_HVGAIN = 0xC53,
            TLI_SETLEDSPEED = 0xC5C,
            TLI_SETMZ604INTERLOCK = 0xC62,
            /// <summary>
            /// 0xC77; the request slot 0xC78 belongs to Requests.MOT_GET_EEPROMPARAMS.
            /// </summary>
            MOT_SET_EEPROMPARAMS = 0xC77,
            NULL = 0,
            DUMMY_COMMAND = NULL,
            /// <summary>
            /// Alias of ENC_ZERO, 0x3A0, the same number as Commands.ENC_ZERO.
            /// </summary>
            ENC_SET_ZERO = ENC_ZERO,
            /// <summary>
            /// The KPZ and KSG aliases map the KCUBE-style names onto the same 0x7F0, 0x7F3, 0x7F6
            /// and 0x7F9 values as the members they name.
            /// </summary>
            KPZ_SET_KCUBEMMIPARAMS = KPZ_SET_MMIPARAMS,
            KPZ_SET_KCUBETRIGIOCONFIG = KPZ_SET_TRIGCONFIG,
            KSG_SET_KCUBEMMIPARAMS = KSG_SET_MMIPARAMS,
            KSG_SET_KCUBETRIGIOCONFIG = KSG_SET_TRIGCONFIG,
            MGMSG_MOT_SET_JOGPARAMS = MOT_SET_JOGPARAMS,
            MGMSG_MOT_SET_MMIPARAMS = MGMSG_MOT_SET_KCUBEMMIPARAMS,
            MGMSG_MOT_SET_MOVERELPARAMS = MOT_SET_MOVERELPARAMS,
            MGMSG_MOT_SET_POWERPARAMS = MOT_SET_POWERPARAMS,
            MGMSG_MOT_SET_VELPARAMS = MOT_SET_VELPARAMS,
            MOT_SET_BOWINDICES = MOT_SET_BOWINDEX,
            MOT_SET_CURRENTLOOPPARAMS = MOT_SET_PMDCURRENTLOOPPARAMS,
            MOT_SET_JOYSTICKPARAMS = MOT_SET_PMDJOYSTICKPARAMS,
            MOT_SET_KCUBEMMIPARAMS = MGMSG_MOT_SET_KCUBEMMIPARAMS,
            MOT_SET_LIMSWITCHPARAMS = MOT_SET_LIMITSWITCHPARAMS,
            MOT_SET_MMIPARAMS = MGMSG_MOT_SET_KCUBEMMIPARAMS,
            MOT_SET_MOTOROUTPUTPARAMS = MOT_SET_PMDMOTOROUTPUTPARAMS,
            MOT_SET_POLPARAMS = POL_SET_POLPARAMS,
            MOT_SET_POSITIONLOOPPARAMS = MOT_SET_PMDPOSITIONLOOPPARAMS,
            MOT_SET_PROFILEMODEPARAMS = MOT_SET_PMDPROFILEMODEPARAMS,
            MOT_SET_SETTLEDCURRENTLOOPPARAMS = MOT_SET_PMDSETTLEDCURRENTLOOPPARAMS,
            MOT_SET_SOL_OPERMODE = MOT_SET_SOL_OPERATINGMODE,
            MOT_SET_STAGEAXISPARAMS = MOT_SET_PMDSTAGEAXISPARAMS,
            MOT_SET_TRACKSETTLEPARAMS = MOT_SET_PMDTRACKSETTLEPARAMS,
            MOT_SET_TRIG = MOT_SET_TRIGGER,
            NONE = NULL,
            NOT_A_SETTER = NULL,
            None = NULL,
            Not_Available = NULL,
            PZ_NULL = NULL,
            PZ_SET_MAXOUTVOLTS = PZ_SET_OUTPUTMAXVOLTS,
            PZ_SET_OUTPUTLUTIPARAMS = PZ_SET_OUTPUTLUTPARAMS,
            PZ_SET_OUTPUTVOLTAGE = PZ_SET_OUTPUTVOLTS,
            PZ_SET_POSOUTPUT = PZ_SET_OUTPUTPOS,
        }

    /// <summary>
    /// Sub-parameter codes, int-backed and nested in DeviceConstants like the other enums. Each
    /// member's value equals the hex digits in its name, so Parameter1B is 0x1B, that is 27, and
    /// Parameter38 is 0x38, that is 56. The values are sparse, with 0x2, 0x6, 0x8 and others
    /// absent, so casting such an int gives an unnamed value for which Enum.IsDefined returns
    /// false.
    /// </summary>
    public enum SubParameters : int
        {
            /// <summary>
            /// There is no Parameter0, so default(SubParameters) is an unnamed 0.
            /// </summary>
            Parameter1 = 0x1,
            Parameter3 = 0x3,
            Parameter4 = 0x4,
            Parameter5 = 0x5,
            Parameter7 = 0x7,
            Parameter9 = 0x9,
            ParameterA = 0xA,
            ParameterB = 0xB,
            ParameterD = 0xD,
            ParameterE = 0xE,
            ParameterF = 0xF,
            Parameter10 = 0x10,
            Parameter11 = 0x11,
            Parameter12 = 0x12,
            Parameter13 = 0x13,
            Parameter14 = 0x14,
            Parameter15 = 0x15,
            Parameter17 = 0x17,
            Parameter19 = 0x19,
            Parameter1B = 0x1B,
            Parameter1D = 0x1D,
            Parameter1F = 0x1F,
            Parameter21 = 0x21,
            Parameter2B = 0x2B,
            Parameter2D = 0x2D,
            Parameter30 = 0x30,
            Parameter32 = 0x32,
            Parameter34 = 0x34,
            Parameter36 = 0x36,
            Parameter38 = 0x38,       
        };  

    }
}
