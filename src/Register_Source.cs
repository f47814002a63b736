/*
 * Holds the settings of a signal-source board and turns them into 32-bit register words, which go
 * out over a serial link through the shared static myFTDI object. Each write method packs its
 * fields by repeated shift-and-add into a long, turns it into hex text and passes it to
 * Write_Data, which checks the characters, frames the word with String_To_DataBuffer and sends it.
 * Read_Data sends only an address header and returns the reply bytes as upper-case hex.
 * SwitchChannel and the two LO2 Output_set methods derive switch positions and synthesizer words
 * from the frequencies in the static LO2_PLL_value and LO2_REF_value arrays, which every instance
 * shares. Ininitial_Source must run first: it opens the device, powers the board through a
 * Register_Debug object and writes a complete starting configuration. When TriggerOrInstantMode is
 * true, the DAC and LO2 write methods end by writing the trigger command.
 */
using System;
using System.Windows.Forms;
using Agilent.NPITestbase.FTDIoperation;
using Agilent.NPIM943X.Debug;
using System.Threading;
using Agilent.NPITestbase.CSVreadwrite;

namespace Agilent.NPIM943X.Modulator_and_Source
{
    /// <summary>
    /// Only instance fields belong to a serialized object. The static arrays DAC_value,
    /// LO2_REF_value and LO2_PLL_value, ABUS_Select and the static myFTDI link are shared by every
    /// instance and are not stored with one.
    /// </summary>
    [Serializable]
    public class Register_Source
    {
        /// <summary>
        /// Functions and variables for both beagle20 and beagle22 uses
        /// </summary>
        /// 


        /// <summary>
        /// Maxmum User Controls in a system
        /// </summary>
        public const int MAX_CONTROLS_NUM = 100;
        public const int MSB = 1;
        public const int CS = 0;
        public const int VE = 1;
        public const int CLK = 4;
        public const int ADDED_CLOCK = 1;
        public const int SPI_Source = 0;
        public const int OPEN_PORT = 0;

        /// <summary>
        /// register bit length
        /// </summary>
        public const int REGISTER_BYTE_LENGTH = 4;

        /// <summary>
        /// A write frame is DATABUFFER_BIT_LENGTH bits long: the 13-bit header (READ_BIT_LENGTH)
        /// plus REGISTER_BYTE_LENGTH*8 = 32 data bits. String_To_DataBuffer shifts these 45 bits
        /// left by 48 - 45 = 3 so they fill the top of DATABUFFER_BYTE_LENGTH = 6 bytes.
        /// </summary>
        public const int DATABUFFER_BYTE_LENGTH = 6;
        public const int DATABUFFER_BIT_LENGTH = 45;
        public const int READ_BIT_LENGTH = 13;
        public const int SOURCE_SPI_BIT_LENGTH = 3;
        public const int REGISTER_ADDRESS_BIT_LENGTH = 6;
        public const int READ_WRITE_Flag_BIT_LENGTH = 1;
        /// <summary>
        /// These values become the last bit of the frame header: Write_Data passes 0 and Read_Data
        /// passes 1.
        /// </summary>
        public const int WRITE_Flag = 0;
        public const int READ_Flag = 1;
        private const int DEBUG_SPI = 2;
        private const int SOURCE_SPI = 0;
        /// <summary>
        /// These are the widths in bits of the fields packed by LOControl_Write and
        /// RfControl_Write. Each packing step shifts by the width of the field it is about to add,
        /// so every width must match its table: 2-bit fields use 4-entry Switch tables and 1-bit
        /// fields use 2-entry tables.
        /// </summary>
        public const int U11_LENGTH = 2;
        public const int U12_LENGTH = 2;
        public const int U23_LENGTH = 1;
        public const int U13_LENGTH = 2;
        public const int U14_LENGTH = 2;
        public const int U24_LENGTH = 1;
        public const int U15_LENGTH = 2;
        public const int U16_LENGTH = 2;
        public const int U64_LENGTH = 1;
        public const int U29_LENGTH = 1;
        public const int U59_LENGTH = 1;
        public const int U65_LENGTH = 1;
        public const int U22_LENGTH = 2;
        public const int U21_LENGTH = 2;
        public const int U25_LENGTH = 1;
        public const int U20_LENGTH = 2;
        public const int U19_LENGTH = 2;
        public const int U26_LENGTH = 1;
        public const int U18_LENGTH = 2;
        public const int U17_LENGTH = 2;
        /// <summary>
        /// LOControl_Write places these single-bit fields at the top of its word. The values
        /// written (LO_PLLBW_SEL, HMC833_REF_SEL, LOPLL_Switch, LOSYN_Switch) are added without
        /// masking, so each must be 0 or 1, or it carries into the next field up.
        /// </summary>
        public const int LOSYN_LENGTH = 1;
        public const int LOPLL_LENGTH = 1;
        public const int LOPLLBWSEL_LENGTH = 1;
        public const int HMC833REFSEL_LENGTH = 1;
        public const int U80_LENGTH = 1;
        public const int U81_LENGTH = 1;
        public const int U78_LENGTH = 2;
        public const int U79_LENGTH = 2;
        /// <summary>
        /// RfAtten_Write leaves these high 15 bits zero. The four attenuator fields below fill the
        /// low 17 bits, ordered AT32, AT34, AT38, AT31 from the top: 1 + 4 + 6 + 6.
        /// </summary>
        public const int RfAtten_RESERVED_LENGTH = 15;
        public const int AT32_LENGTH = 1;
        public const int AT34_LENGTH = 4;
        public const int AT38_LENGTH = 6;
        public const int AT31_LENGTH = 6;

        /// <summary>
        /// DAC_Write sends DAC_MASK to the send-mask register and DAC_COMMAND_RAM to the command
        /// register before each data word. DAC_COMMAND_TRG has the same value as Mode_Reg_trigger;
        /// it is the command written after a setting whenever TriggerOrInstantMode is true.
        /// </summary>
        public const String DAC_MASK = "00100004";
        public const String DAC_COMMAND_RAM = "00000010";
        public const String DAC_COMMAND_TRG = "00000001";
        /// <summary>
        /// These give the field widths of the DAC RAM word: the 16-bit value at the bottom, the
        /// 4-bit DAC number above it, and DAC_Mode above that.
        /// </summary>
        public const int DAC_ADDRESS_LENGTH = 4;
        public const int DAC_DATA_LENGTH = 16;
        /// <summary>
        /// LO_READ and LO_WRITE match the first argument of ComLODataHMC, which puts it in bit 31.
        /// The LO methods pass the literals 1 and 0 directly.
        /// </summary>
        public const int LO_READ = 1;
        public const int LO_WRITE = 0;

        /// <summary>
        /// These statics are shared by every instance, so a change made through one Register_Source
        /// object is seen by all of them.
        /// </summary>
        public static String[] textbox_string = new String[Register_Source.MAX_CONTROLS_NUM];
        /// <summary>
        /// Entry i holds the level that DAC_Write sends to DAC number i. The cast to long drops any
        /// fraction, and the whole part must lie between 0 and 65535, or it carries into the DAC
        /// number field. Ininitial_Source writes all eight entries.
        /// </summary>
        public static decimal[] DAC_value = new decimal[8]; //RF,LO1,ABUS,LO2,IF1,IF2
        /// <summary>
        /// DAC_Mode is shifted above the DAC number in every DAC RAM word. Ininitial_Source sets it
        /// to 3 before writing all the DACs, and it keeps that value for later DAC_Write calls.
        /// </summary>
        public static int DAC_Mode = 0; //0 for freq level 1 for ALC level
        /// <summary>
        /// The LO2 reference methods use these indexes: [0] frequency, [1] reference, [2] R count,
        /// [3] charge-pump current, [4] offset, [5] register address read by LO2_REF_Read, [6] and
        /// [7] inputs to the DIVA and PDM codes. LO2_PLL_Output_set may overwrite [0] when it moves
        /// the reference.
        /// </summary>
        public static decimal[] LO2_REF_value = new decimal[]{50,100,2,127,0,0,0,0};
        /// <summary>
        /// This array uses the same index layout as LO2_REF_value, plus [8], the auto-calibration
        /// flag. With [8] = 1, LO2_PLL_Output_set skips spur compensation and LO2_VCO_AutoCAL_SW
        /// writes 1400408C; with [8] = 0 the calibration CSV is loaded and compensation is applied.
        /// LO2_PLL_Output_set sets [3] and [4] itself and may rewrite [1].
        /// </summary>
        public static decimal[] LO2_PLL_value = new decimal[]{150,50,1,100,0,0,0,0,1};
        /// <summary>
        /// ABUS_Read_Voltage adds this selector to the bottom four bits of the ABUS control word,
        /// so it must be 0 to 15. The value 7 makes ABUS_Read report a temperature instead of a
        /// voltage.
        /// </summary>
        public static int ABUS_Select = 0;
        private static AttenuationCompensation my_att_compensation = new AttenuationCompensation();
        /// <summary>
        /// These per-instance arrays hold MAX_CONTROLS_NUM slots each. As instance fields they
        /// belong to a serialized object, unlike the static textbox_string.
        /// </summary>
        public bool[] picture_visible = new bool[Register_Source.MAX_CONTROLS_NUM];
        public decimal[] numbers = new decimal[Register_Source.MAX_CONTROLS_NUM];
        public int[] cobobox_value = new int[Register_Source.MAX_CONTROLS_NUM];
        public String[] textbox_string_save = new String[Register_Source.MAX_CONTROLS_NUM];
        /// <summary>
        /// Assigning an array copies only its reference. DAC_value_save, LO2_REF_value_save and
        /// LO2_PLL_value_save are therefore the very arrays the statics held at construction, and a
        /// write through either name is seen through the other. ABUS_Select_save is an int, so it
        /// takes a copy of the value.
        /// </summary>
        public decimal[] DAC_value_save = DAC_value;
        public int DAC_Mode_save = 0; //0 for freq level 1 for ALC level
        public decimal[] LO2_REF_value_save = LO2_REF_value;
        public decimal[] LO2_PLL_value_save = LO2_PLL_value;
        public int ABUS_Select_save = ABUS_Select;
        public bool overload_protect = true;
        /// <summary>
        /// This per-instance calibration store is filled and saved by LO2_PLL_Calibration and
        /// loaded from the calibration CSV by LO2_VCO_AutoCAL_SW. LO2_PLL_Output_set asks it for a
        /// spur compensation value when auto-calibration is off.
        /// </summary>
        private Source_LO_CSV_RW myLOcal = new Source_LO_CSV_RW();
        public uint att31_min_protect = 30; //10*0.5dB - 15dB
        public uint att38_min_protect = 30; //10*0.5dB - 15dB
        /// <summary>
        /// When true, LO2_PLL_Output_set may move the LO2 reference away from 50 whenever the PLL's
        /// fractional position is near certain fractions. It retunes the reference synthesizer
        /// through LO2_REF_Output_set when it does so.
        /// </summary>
        public bool LOCombinedtuningmode = false;
        /// <summary>
        /// When true, DAC_Write, the LO2 write methods and LO2_VCO_AutoCAL_SW each finish by
        /// writing DAC_COMMAND_TRG to the command register, and Ininitial_Source ends by setting
        /// trigger mode. RfAtten_Write, RfControl_Write and LOControl_Write never send the trigger.
        /// </summary>
        public bool TriggerOrInstantMode = false;
        public enum BoardVersion : int
        {
            Beagle20 = 0,
            Beagle22 = 1,
            Cannon20 = 2
        }

        private bool mIsBealge22HW = false;

        /// <summary>
        /// Setting this to true also switches MSOBoardVersion to Beagle22. Setting it to false
        /// changes only the flag and leaves the board version as it was.
        /// </summary>
        public bool IsBealge22HW
        {
            get { return mIsBealge22HW; }
            set
            {
                mIsBealge22HW = value;
                if (value == true)
                    this.mMSOBoardVersion = BoardVersion.Beagle22;
            }
        }

        public bool IsFM
        {
            get { return mIsFM; }
            set { mIsFM = value; }
        }

        private bool mIsFM = false;

        private BoardVersion mMSOBoardVersion = BoardVersion.Beagle20;

        /// <summary>
        /// The setter keeps mIsBealge22HW in step with the version, true only for Beagle22. It maps
        /// any value outside the enum to Beagle20, so SwitchChannel always sees one of the three
        /// known boards.
        /// </summary>
        public BoardVersion MSOBoardVersion
        {
            get { return this.mMSOBoardVersion; }
            set
            {
                switch (value)
                {
                    case BoardVersion.Beagle20:
                        this.mMSOBoardVersion = BoardVersion.Beagle20;
                        this.mIsBealge22HW = false;

                        break;
                    case BoardVersion.Beagle22:
                        this.mMSOBoardVersion = BoardVersion.Beagle22;
                        this.mIsBealge22HW = true;
                        break;
                    case BoardVersion.Cannon20:
                        this.mMSOBoardVersion = BoardVersion.Cannon20;
                        this.mIsBealge22HW = false;
                        break;
                    default:
                        this.mMSOBoardVersion = BoardVersion.Beagle20;
                        this.mIsBealge22HW = false;
                        break;
                }
            }
        }


        private bool mBandLock = false;
        public bool BandLock
        {
            get { return this.mBandLock; }
            set { this.mBandLock = value; }
        }

        private int iBandnum = 0;

        /*Register_Source_Address*/
        public int RfControl_address = 3;
        /// <summary>
        /// These are the register addresses passed to Write_Data and Read_Data.
        /// String_To_DataBuffer gives the address 6 bits without masking, so each value must stay
        /// within 0 to 63.
        /// </summary>
        public int RfControl_Shadow_address = 4;
        public int RfAtten_address = 5;
        public int RfAtten_Shadow_address = 6;
        public int LOControl_address = 7;
        public int LOControl_Shadow_address = 8;
        public int ABUS_Control_address = 9;
        public int RFIOBoardControl_address = 10;
        public int RFIOBoardControlShadow_address = 11;
        public int LO2_REF_address = 12;
        public int LO2_PLL_address = 13;
        public int DAC_RAM_address = 14;

        /*Register_RF_Analog_Starter_Address*/
        public int RFUtility_address = 32;
        public int Mode_Reg_address = 33;
        public int Send_Mask_address = 34;
        public int Command_Reg_address = 44;
        public int Status_Reg_address = 45;
        public int Event_Reg_address = 46;
        public int Event_Mask_address = 47;

        /*Register_RESET_Address*/
        public int FPGA_Low_Power_address = 61;
        public int FPGA_Version_address = 62;
        public int FPGA_Reset_address = 63;

        /*Register_Source_Default_Value*/
        public string RfControl = "0703FF00";
        public string RfControl_Shadow = "0703FF00";
        public string RfAtten = "FFFFFFFF";
        public string RfAtten_Shadow = "FFFFFFFF";
        public string LOControl = "00000000";
        public string LOControl_Shadow = "00000000";
        public string ABUS_Control = "0703FF00";
        public string Mode_Reg = "00000000";
        public string Send_Mask = "00000000";
        public string LO2_PLL = "00000000";
        public string LO2_REF = "00000000";
        public string DAC_RAM = "00000000";
        public string Command_Reg = "00000000";
        public string Status_Reg = "00000000";
        public string Event_Reg = "00000000";
        public string Event_Mask = "00000000";
        public string FPGA_Low_Power = "040003FF";
        public string FPGA_Version = "00000000";
        public string FPGA_Reset = "00000000";

        /*A7_switch_instant*/
        public string Mode_Reg_instant = "00000000";
        /// <summary>
        /// Ininitial_Source writes these two values to Mode_Reg_address. Send_Trigger writes
        /// Mode_Reg_trigger to the command register instead.
        /// </summary>
        public string Mode_Reg_trigger = "00000001";

        /************Board Control***************/
        public int Switch_U11_Num = 0;
        /// <summary>
        /// Each Switch_Uxx_Num is a position index into the matching Switch_Uxx table below, not
        /// the code that is sent. SwitchChannel sets these per band, and the write methods look up
        /// the code. An index past the end of a table throws IndexOutOfRangeException when the word
        /// is packed.
        /// </summary>
        public int Switch_U12_Num = 0;
        public int Switch_U13_Num = 0;
        public int Switch_U14_Num = 0;
        public int Switch_U15_Num = 0;
        public int Switch_U16_Num = 0;

        public int Switch_U23_Num = 0;
        public int Switch_U24_Num = 0;

        public int Switch_U17_Num = 0;
        public int Switch_U18_Num = 0;
        public int Switch_U19_Num = 0;
        public int Switch_U20_Num = 0;
        public int Switch_U21_Num = 0;
        public int Switch_U22_Num = 0;

        public int Switch_U25_Num = 0;
        public int Switch_U26_Num = 0;

        public int Switch_U64_Num = 0;
        public int Switch_U29_Num = 0;
        public int Switch_U65_Num = 0;
        public int Switch_U59_Num = 0;

        public int Switch_U75_Num = 0;
        public int Switch_U76_Num = 0;

        /// <summary>
        /// At start-up, HMC833_REF_SEL decides whether LOSYN_Switch and Reference_50MHz are set and
        /// whether LO2_REF_Write runs. LOControl_Write packs it and LO_PLLBW_SEL as single bits.
        /// </summary>
        public int HMC833_REF_SEL = 1;
        public int LO_PLLBW_SEL = 0;

        public int LOSYN_Switch = 1;
        public int LOPLL_Switch = 1;

        /// <summary>
        /// Each table turns a position index into the code packed for that switch. For example,
        /// Switch_U11_Num = 3 packs Switch_U11[3], which is 0, into the two U11 bits.
        /// </summary>
        public uint[] Switch_U11 = new uint[] { 2, 3, 1, 0 };
        public uint[] Switch_U12 = new uint[] { 0, 1, 2, 3 };
        public uint[] Switch_U13 = new uint[] { 3, 2, 1, 0 };
        public uint[] Switch_U14 = new uint[] { 2, 3, 0, 1 };
        public uint[] Switch_U15 = new uint[] { 1, 0, 3, 2 };
        public uint[] Switch_U16 = new uint[] { 0, 1, 3, 2 };

        public uint[] Switch_U23 = new uint[] { 0, 1 };
        public uint[] Switch_U24 = new uint[] { 1, 0 };

        public uint[] Switch_U22 = new uint[] { 0, 1, 3, 2 };
        public uint[] Switch_U21 = new uint[] { 0, 2, 1, 3 };
        public uint[] Switch_U20 = new uint[] { 0, 2, 1, 3 };
        public uint[] Switch_U25 = new uint[] { 1, 0 };

        public uint[] Switch_U17 = new uint[] { 2, 3, 1, 0 };
        public uint[] Switch_U19 = new uint[] { 2, 0, 3, 1 };
        public uint[] Switch_U18 = new uint[] { 2, 0, 3, 1 };
        public uint[] Switch_U26 = new uint[] { 0, 1 };

        public uint[] Switch_U29 = new uint[] { 0, 1 };
        public uint[] Switch_U59 = new uint[] { 0, 1 };
        public uint[] Switch_U64 = new uint[] { 1, 0 };
        public uint[] Switch_U65 = new uint[] { 0, 1 };

        /************Cannon 2.0***************/
        public int Switch_U80_Num = 0;
        public int Switch_U81_Num = 0;

        public int Switch_U78_Num = 0;
        public int Switch_U79_Num = 0;

        /// <summary>
        /// These switches apply to Cannon20 only. RfControl_Write places them above U64 only when
        /// MSOBoardVersion is Cannon20, and only the Cannon20 branch of SwitchChannel sets their
        /// indexes.
        /// </summary>
        public uint[] Switch_U80 = new uint[] { 1, 0 };
        public uint[] Switch_U81 = new uint[] { 0, 1 };

        public uint[] Switch_U78 = new uint[] { 1, 2, 3, 0 };
        public uint[] Switch_U79 = new uint[] { 0, 3, 2, 1 };

        /*RF_Atten*/
        public double AT31_Atten = 31.5;
        /// <summary>
        /// RfAtten_Write checks these attenuations in dB. AT31 and AT38 accept 0 to 31.5 in 0.5
        /// steps, AT34 accepts 0 to 30 in 2 steps, and AT32 accepts only 0 or 30. The defaults give
        /// the largest code in each field.
        /// </summary>
        public double AT38_Atten = 31.5;
        public double AT34_Atten = 30;
        public double AT32_Atten = 30;
        /// <summary>
        /// TEMP_EN_H becomes the top bit of the ABUS control word built in ABUS_Read_Voltage.
        /// </summary>
        public bool TEMP_EN_H = true;
        /// <summary>
        /// Ininitial_Source sets this from HMC833_REF_SEL. LO2_PLL_Write uses it to pick its
        /// register table. When combined tuning is off, LO2_PLL_Output_set uses it to choose a 50
        /// reference (retuning the reference chip if needed) or a fixed 100.
        /// </summary>
        public bool Reference_50MHz = true;

        /*Source communication*/

        public static FTDI_Op myFTDI = new FTDI_Op();
        /// <summary>
        /// Source Constructor Function
        /// </summary>
        public Register_Source()
        {
        }

        /// <summary>
        /// Source initialize
        /// </summary>
        public void Ininitial_Source()
        {
            // Nothing below runs unless Init_FDTIDevice returns 1; any other result returns
            // without a message and without touching the board. The shared myFTDI is handed to
            // Register_Debug so that its power-up writes use the same open device.
            int result = myFTDI.Init_FDTIDevice(4, 0);
            if (result == 1)
            {

                Thread.Sleep(1);
                Register_Debug temp_debug = new Register_Debug();
                Register_Debug.myFTDI = Register_Source.myFTDI;
                temp_debug.Write_Data("0000002D", temp_debug.Board_Control_address);
                Thread.Sleep(50);
                temp_debug.Write_Data("0000000D", temp_debug.Board_Control_address);
                Thread.Sleep(50);
                // The power-supply writes go 8, C, E, F, each setting one more bit than the last,
                // with 10 ms between them. The two board-control writes before them differ only in
                // bit 5 (0x2D, then 0x0D).
                temp_debug.Write_Data("00000008", temp_debug.PowerSupply_address);
                Thread.Sleep(10);
                temp_debug.Write_Data("0000000C", temp_debug.PowerSupply_address);
                Thread.Sleep(10);
                temp_debug.Write_Data("0000000E", temp_debug.PowerSupply_address);
                Thread.Sleep(10);
                temp_debug.Write_Data("0000000F", temp_debug.PowerSupply_address);
                Thread.Sleep(10);
                // LOSYN_Switch and Reference_50MHz follow HMC833_REF_SEL, so LOControl_Write,
                // LO2_PLL_Write and LO2_PLL_Output_set all agree on the reference choice.
                if (this.HMC833_REF_SEL == 1)
                {
                    this.LOSYN_Switch = 1;
                    this.Reference_50MHz = true;
                }
                else
                {
                    this.LOSYN_Switch = 0;
                    this.Reference_50MHz = false;
                }
                this.LOPLL_Switch = 1;
                // The LO control word is written first, before the mode register is set to instant
                // mode and before the attenuator, switch and DAC words.
                this.LOControl_Write();

                this.Write_Data(Mode_Reg_instant, Mode_Reg_address);
                this.RfAtten_Write();
                this.RfControl_Write();
                // DAC_Mode 3 is placed above the DAC number in each of the eight RAM words written
                // by the loop.
                DAC_Mode = 3;
                for (int i = 0; i < 8; i++)
                {
                    DAC_Write(i);
                }

                // After a one-second pause, the reference LO2 chip is loaded only when
                // HMC833_REF_SEL is 1, but the PLL chip is always loaded. LO2_VCO_AutoCAL_SW runs
                // before LO2_PLL_Output_set, so when LO2_PLL_value[8] is 0 the calibration data is
                // already in myLOcal before compensation is requested.
                Thread.Sleep(1000);
                if (this.HMC833_REF_SEL == 1)
                {
                    this.LO2_REF_Write();
                    Thread.Sleep(10);
                }
                this.LO2_PLL_Write();
                Thread.Sleep(10);
                this.LO2_VCO_AutoCAL_SW();
                this.LO2_PLL_Output_set();
                // Trigger mode is set only as the last step, so every setup write above is made
                // while the mode register holds Mode_Reg_instant.
                if (TriggerOrInstantMode)
                {
                    this.Write_Data(Mode_Reg_trigger, Mode_Reg_address);
                }

            }

        }
        /// <summary>
        /// Close sourece communication
        /// </summary>
        public void Close_Source()
        {
            // Register_Debug.myFTDI is pointed at this class's device before it is closed, so both
            // classes refer to the device closed here.
            Register_Debug.myFTDI = myFTDI;
            myFTDI.FDTI_close();
        }
        /// <summary>
        /// This function is used to write RfAtten value into register
        /// </summary>
        public void RfAtten_Write()
        {
            // Each attenuator value is checked for range and step before anything is sent. A bad
            // value throws, and because the single write comes last, a bad AT38 leaves the
            // register unchanged even if AT31 was valid.
            uint AT34_value;
            uint AT31_value;
            uint AT32_value;
            uint AT38_value;
            if ((this.AT31_Atten % 0.5 != 0) || (AT31_Atten > 31.5) || (AT31_Atten < 0))
            {
                throw (new Exception("AT31 input value error, should be 0.5 step,and the value is 0-31.5"));
            }
            else
            {
                // For example, AT31 = 31.5 dB becomes code 63 and 10 dB becomes code 20.
                AT31_value = (uint)(this.AT31_Atten / 0.5);
            }

            if ((this.AT38_Atten % 0.5 != 0) || (AT38_Atten > 31.5) || (AT38_Atten < 0))
            {
                throw (new Exception("AT38 input value error, should be 0.5 step,and the value is 0-31.5"));
            }
            else
            {
                AT38_value = (uint)(this.AT38_Atten / 0.5);
            }

            if ((this.AT32_Atten % 30 != 0) || (AT32_Atten > 30) || (AT32_Atten < 0))
            {
                throw (new Exception("AT32 input value error, should be 30 step,and the value is 0 and 30"));
            }
            else
            {
                // AT32 has only two settings, so its code is 0 or 1.
                AT32_value = (uint)(this.AT32_Atten / 30);
            }
            if ((AT34_Atten % 2 != 0) || (AT34_Atten > 30) || (AT34_Atten < 0))
            {
                throw (new Exception("AT34 input value error, should be 2 step,and the value is 0-30"));
            }
            else
            {
                AT34_value = (uint)(this.AT34_Atten / 2);
            }

            // The fields are packed AT32, AT34, AT38, AT31 from the top. With the default codes 1,
            // 15, 63 and 63 the value goes 1, then 16 + 15 = 31, then 31*64 + 63 = 2047, then
            // 2047*64 + 63 = 131071, which is sent as 1ffff.
            long RfAtten_Temp = AT32_value;
            RfAtten_Temp = RfAtten_Temp << (AT34_LENGTH);
            RfAtten_Temp = AT34_value + RfAtten_Temp;

            RfAtten_Temp = RfAtten_Temp << (AT38_LENGTH);
            RfAtten_Temp = AT38_value + RfAtten_Temp;
            RfAtten_Temp = RfAtten_Temp << (AT31_LENGTH);
            RfAtten_Temp = (AT31_value) + RfAtten_Temp;

            // The packed word goes to Write_Data as a hex string.
            string RfAtten_value = Convert.ToString(RfAtten_Temp, 16);
            Write_Data(RfAtten_value, RfAtten_address);
        }
        /// <summary>
        /// This function is used to write RF_Control value into register
        /// </summary>
        public void RfControl_Write()
        {
            // The word holds 18 bits on Beagle boards and 24 on Cannon20, where U81, U80, U79 and
            // U78 sit above U64. Below U64 the order is the same for every board, ending with U17
            // in the lowest two bits.
            long RfControl_Temp;

            if (this.MSOBoardVersion == BoardVersion.Cannon20)
            {
                RfControl_Temp = Switch_U81[Switch_U81_Num];
                RfControl_Temp = RfControl_Temp << U80_LENGTH;
                RfControl_Temp = Switch_U80[Switch_U80_Num] + RfControl_Temp;
                RfControl_Temp = RfControl_Temp << U79_LENGTH;
                RfControl_Temp = Switch_U79[Switch_U79_Num] + RfControl_Temp;
                RfControl_Temp = RfControl_Temp << U78_LENGTH;
                RfControl_Temp = Switch_U78[Switch_U78_Num] + RfControl_Temp;
                RfControl_Temp = RfControl_Temp << U64_LENGTH;
                RfControl_Temp = Switch_U64[Switch_U64_Num] + RfControl_Temp;
            }
            else
            {
                // For example, on a Beagle board with every index 0, the codes
                // 1,0,0,0,0,0,1,0,2,0,2,2 packed from U64 down to U17 give 131658, which is sent
                // as 2024a.
                RfControl_Temp = Switch_U64[Switch_U64_Num];
            }

            RfControl_Temp = RfControl_Temp << U29_LENGTH;
            RfControl_Temp = Switch_U29[Switch_U29_Num] + RfControl_Temp;
            RfControl_Temp = RfControl_Temp << U59_LENGTH;
            RfControl_Temp = Switch_U59[Switch_U59_Num] + RfControl_Temp;
            RfControl_Temp = RfControl_Temp << U65_LENGTH;
            RfControl_Temp = Switch_U65[Switch_U65_Num] + RfControl_Temp;
            RfControl_Temp = RfControl_Temp << U22_LENGTH;
            RfControl_Temp = Switch_U22[Switch_U22_Num] + RfControl_Temp;
            RfControl_Temp = RfControl_Temp << U21_LENGTH;
            RfControl_Temp = Switch_U21[Switch_U21_Num] + RfControl_Temp;
            RfControl_Temp = RfControl_Temp << U25_LENGTH;
            RfControl_Temp = Switch_U25[Switch_U25_Num] + RfControl_Temp;
            RfControl_Temp = RfControl_Temp << U20_LENGTH;
            RfControl_Temp = Switch_U20[Switch_U20_Num] + RfControl_Temp;
            RfControl_Temp = RfControl_Temp << U19_LENGTH;
            RfControl_Temp = Switch_U19[Switch_U19_Num] + RfControl_Temp;
            RfControl_Temp = RfControl_Temp << U26_LENGTH;
            RfControl_Temp = Switch_U26[Switch_U26_Num] + RfControl_Temp;
            RfControl_Temp = RfControl_Temp << U18_LENGTH;
            RfControl_Temp = Switch_U18[Switch_U18_Num] + RfControl_Temp;
            RfControl_Temp = RfControl_Temp << U17_LENGTH;
            RfControl_Temp = Switch_U17[Switch_U17_Num] + RfControl_Temp;
            // Convert.ToString in base 16 gives lower-case hex without leading zeros. Write_Data
            // accepts lower case, and String_To_DataBuffer parses the text back to the same
            // number, so the missing zeros make no difference.
            string RfControl_value = Convert.ToString(RfControl_Temp, 16);
            Write_Data(RfControl_value, RfControl_address);
        }
        /// <summary>
        /// This function is used to write LO_Control value into register
        /// </summary>
        public void LOControl_Write()
        {
            // Packs, from the top, LO_PLLBW_SEL, HMC833_REF_SEL, LOPLL_Switch and LOSYN_Switch as
            // single bits, then the U11, U12, U23, U13, U14, U24, U15 and U16 codes: 18 bits in
            // all. With the defaults (0, 1, 1, 1 and every index 0) the top four bits are 0111 and
            // the word is 123348, sent as 1e1d4.
            long LOControl_Temp;
            LOControl_Temp = this.LO_PLLBW_SEL;
            LOControl_Temp = LOControl_Temp << HMC833REFSEL_LENGTH;
            LOControl_Temp = this.HMC833_REF_SEL + LOControl_Temp;
            LOControl_Temp = LOControl_Temp << LOPLL_LENGTH;
            LOControl_Temp = this.LOPLL_Switch + LOControl_Temp;
            LOControl_Temp = LOControl_Temp << LOSYN_LENGTH;
            LOControl_Temp = this.LOSYN_Switch + LOControl_Temp;
            LOControl_Temp = LOControl_Temp << U11_LENGTH;
            LOControl_Temp = this.Switch_U11[Switch_U11_Num] + LOControl_Temp;
            LOControl_Temp = LOControl_Temp << U12_LENGTH;
            LOControl_Temp = this.Switch_U12[Switch_U12_Num] + LOControl_Temp;
            LOControl_Temp = LOControl_Temp << U23_LENGTH;
            LOControl_Temp = this.Switch_U23[Switch_U23_Num] + LOControl_Temp;
            LOControl_Temp = LOControl_Temp << U13_LENGTH;
            LOControl_Temp = this.Switch_U13[Switch_U13_Num] + LOControl_Temp;
            LOControl_Temp = LOControl_Temp << U14_LENGTH;
            LOControl_Temp = this.Switch_U14[Switch_U14_Num] + LOControl_Temp;
            LOControl_Temp = LOControl_Temp << U24_LENGTH;
            LOControl_Temp = this.Switch_U24[Switch_U24_Num] + LOControl_Temp;
            LOControl_Temp = LOControl_Temp << U15_LENGTH;
            LOControl_Temp = this.Switch_U15[Switch_U15_Num] + LOControl_Temp;
            LOControl_Temp = LOControl_Temp << U16_LENGTH;
            LOControl_Temp = this.Switch_U16[Switch_U16_Num] + LOControl_Temp;
            string LOControl_value = Convert.ToString(LOControl_Temp, 16);
            Write_Data(LOControl_value, LOControl_address);
        }
        /// <summary>
        /// This function is used to write DAC value into register
        /// </summary>
        public void DAC_Write(int DAC_Num)
        {
            // The mask and RAM command are resent on every call, so the DAC word always follows
            // them, even when an LO method wrote a different send mask just before.
            Write_Data(DAC_MASK, Send_Mask_address);
            Write_Data(DAC_COMMAND_RAM, Command_Reg_address);
            // For example, DAC_Mode 3, DAC_Num 2 and a value of 1000 give (3*16 + 2) << 16 =
            // 0x320000, plus 1000, which is the word 3203e8. DAC_Num must be 0 to 7 to index
            // DAC_value.
            long DAC_RAM_Temp = DAC_Mode;
            DAC_RAM_Temp = DAC_RAM_Temp << DAC_ADDRESS_LENGTH;
            DAC_RAM_Temp = DAC_Num + DAC_RAM_Temp;
            DAC_RAM_Temp = DAC_RAM_Temp << DAC_DATA_LENGTH;
            DAC_RAM_Temp = (long)DAC_value[DAC_Num] + DAC_RAM_Temp;
            string DAC_RAM_value = Convert.ToString(DAC_RAM_Temp, 16);
            Write_Data(DAC_RAM_value, DAC_RAM_address);

            if (TriggerOrInstantMode)
            {
                Write_Data(DAC_COMMAND_TRG, Command_Reg_address);
            }
        }

        /// <summary>
        /// Formats the reading to three decimals, right-aligned in a 9-character field. For
        /// selector 7 the voltage is read as a temperature, so 0.75 V shows as 25.000 Degree. A
        /// failed read returns -999 and is formatted like any other value, so with selector 7 it
        /// shows as -99950.000 Degree.
        /// </summary>
        public string ABUS_Read()
        {

            double ABUS_Voltage = ABUS_Read_Voltage();
            string ABUS_Value_return;

            if (ABUS_Select == 7)
            {
                double temp_display = (ABUS_Voltage - 0.5) * 100;
                ABUS_Value_return = (String.Format("{0,9:F3}", temp_display)) + " Degree";
            }
            else
            {
                ABUS_Value_return = (String.Format("{0,9:F3}", ABUS_Voltage)) + " V";
            }
            return ABUS_Value_return;

        }


        public double ABUS_Read_Voltage()
        {
            // ABUS_Select is copied once so the whole measurement uses a single selector. The
            // sequence is: point the debug ABUS register at 0x09, write the ABUS control word,
            // start a conversion through the debug command register, poll the status register,
            // then read the value.
            int ABUS_Select_local = ABUS_Select;
            string RF_Analog_Starter_Address = "00000009"; //address 0x09
            string RF_Analog_Starter_Value = DAC_COMMAND_TRG;
            string temp_read = "";
            int successread = 0;
            int ADC_READY = 1;
            int BYTE_CODE_TRIGGER = 4;
            int APIM_2V_2A = 1;
            double ADC_Value = 0;
            Register_Debug my_debug = new Register_Debug();
            Register_Debug.myFTDI = myFTDI;
            my_debug.Write_Data(RF_Analog_Starter_Address, my_debug.Debug_ABUS_address);

            // The control word holds, from the top, TEMP_EN_H, the ADC ready bit (always 1 here),
            // and the 4-bit selector. With TEMP_EN_H true and selector 3 the word is ((1<<1) +
            // 1)<<4 + 3 = 51, sent as 33. A selector above 15 would carry into the ready bit.
            long ABUS_Control_Temp = 0x01;

            if (this.TEMP_EN_H == true)
            {
                ABUS_Control_Temp = 0x01;
            }
            else
            {
                ABUS_Control_Temp = 0x00;
            }
            ABUS_Control_Temp = ABUS_Control_Temp << APIM_2V_2A;
            ABUS_Control_Temp = ABUS_Control_Temp + ADC_READY;
            ABUS_Control_Temp = ABUS_Control_Temp << BYTE_CODE_TRIGGER;
            ABUS_Control_Temp = ABUS_Control_Temp + ABUS_Select_local;
            string ABUS_Control_value = Convert.ToString(ABUS_Control_Temp, 16);
            this.Write_Data(ABUS_Control_value, ABUS_Control_address);
            my_debug.Write_Data(RF_Analog_Starter_Value, my_debug.Command_Reg_address);

            //read status register check status 
            for (int i = 0; i < 10; i++)
            {

                // Bit 0 of the status register is polled up to 10 times, 100 ms apart, which is
                // about one second in all. An empty reply is skipped without being parsed.
                temp_read = my_debug.Read_Data(my_debug.Status_Reg_address);
                if (temp_read != "")
                {
                    int temp_read_convert = Convert.ToInt32(temp_read, 16);
                    if (((0x01 & temp_read_convert) == 0x01))
                    {
                        successread = 1;
                        break;
                    }
                }
                System.Threading.Thread.Sleep(100);

            }

            // On time-out a message box is shown and -999 is returned in place of a voltage; no
            // exception is thrown.
            if (successread == 0)
            {
                MessageBox.Show("Read Status Register failed");
                return -999;
            }
            else
            {
                temp_read = my_debug.Read_Data(my_debug.ABUS_Value_address);
                // The 16-bit code maps linearly onto -10 to +10 V: 0 gives -10 V, 32768 gives 0 V
                // and 65535 gives about 9.9997 V.
                double ADC_Value_temp = Convert.ToInt64(temp_read, 16);
                ADC_Value = ADC_Value_temp * 2.0 * 10 / 65536 - 10;
                return (ADC_Value);

            }
        }
        /// <summary>
        /// This fucntion is used to control all the switch to put proper switch circuits to the RF path
        /// </summary>
        public void AutoSwitchChannel()
        {
            // LO2_PLL_Output_set runs first and may move LO2_REF_value. SwitchChannel then sets
            // the switches for the same LO2_PLL_value[0] frequency; both methods read that
            // frequency and neither changes it.
            this.LO2_PLL_Output_set();
            this.SwitchChannel();
        }
        public void SwitchChannel()
        {
            // Chooses switch positions by band from LO2_PLL_value[0], then writes LOControl and
            // RfControl. Only the switches named in a band are changed and the rest keep what
            // earlier calls left, so the result can depend on the previous band. A frequency out
            // of range throws before any index is changed or written.
            double Frequency = (double)LO2_PLL_value[0];
            switch (this.MSOBoardVersion)
            {
                case BoardVersion.Beagle20:
                case BoardVersion.Beagle22:
                    {
                        // The Beagle bands join without gaps: 25 to 250 inclusive, then above 250
                        // and below 380, then 380 to 580 inclusive, then each band runs from above
                        // one limit up to and including the next, ending at 6200. For example,
                        // 1000 falls in the band above 750 up to 1040.
                        if ((Frequency >= 25) & (Frequency <= 250))
                        {
                            this.Switch_U11_Num = 0;
                            this.Switch_U16_Num = 0;
                            this.Switch_U17_Num = 0;
                            this.Switch_U22_Num = 0;

                            // Only this lowest Beagle band reads IsFM. For FM it picks position 0
                            // for U12 and U14 and position 1 for U19 and U21, the reverse of the
                            // non-FM choice.
                            if (this.mIsFM)
                            {
                                this.Switch_U12_Num = 0;
                                this.Switch_U14_Num = 0;
                                this.Switch_U19_Num = 1;
                                this.Switch_U21_Num = 1;
                            }
                            else
                            {
                                this.Switch_U12_Num = 1;
                                this.Switch_U14_Num = 1;
                                this.Switch_U19_Num = 0;
                                this.Switch_U21_Num = 0;
                            }
                        }
                        else if ((Frequency > 250) & (Frequency < 380))
                        {
                            this.Switch_U11_Num = 3;
                            this.Switch_U13_Num = 3;
                            this.Switch_U15_Num = 3;
                            this.Switch_U16_Num = 3;
                            this.Switch_U17_Num = 0;
                            this.Switch_U19_Num = 2;
                            this.Switch_U21_Num = 2;
                            this.Switch_U22_Num = 0;
                        }
                        else if ((Frequency >= 380) & (Frequency <= 580))
                        {
                            this.Switch_U11_Num = 2;
                            this.Switch_U16_Num = 2;
                            this.Switch_U23_Num = 1;
                            this.Switch_U24_Num = 1;

                            this.Switch_U17_Num = 3;
                            this.Switch_U18_Num = 3;
                            this.Switch_U20_Num = 3;
                            this.Switch_U22_Num = 3;

                        }
                        else if ((Frequency > 580) & (Frequency <= 750))
                        {
                            this.Switch_U11_Num = 3;
                            this.Switch_U13_Num = 1;
                            this.Switch_U15_Num = 1;
                            this.Switch_U16_Num = 3;

                            this.Switch_U17_Num = 3;
                            this.Switch_U18_Num = 2;
                            this.Switch_U20_Num = 2;
                            this.Switch_U22_Num = 3;
                        }
                        else if ((Frequency > 750) & (Frequency <= 1040))
                        {
                            this.Switch_U11_Num = 3;
                            this.Switch_U13_Num = 2;
                            this.Switch_U15_Num = 2;
                            this.Switch_U16_Num = 3;

                            this.Switch_U17_Num = 3;
                            this.Switch_U18_Num = 1;
                            this.Switch_U20_Num = 1;
                            this.Switch_U22_Num = 3;
                        }
                        else if ((Frequency > 1040) & (Frequency <= 1700))
                        {
                            this.Switch_U11_Num = 0;
                            this.Switch_U12_Num = 2;
                            this.Switch_U14_Num = 2;
                            this.Switch_U16_Num = 0;

                            this.Switch_U17_Num = 0;
                            this.Switch_U19_Num = 3;
                            this.Switch_U21_Num = 3;
                            this.Switch_U22_Num = 0;

                        }
                        else if ((Frequency > 1700) & (Frequency <= 2400))
                        {
                            this.Switch_U11_Num = 0;
                            this.Switch_U12_Num = 3;
                            this.Switch_U14_Num = 3;
                            this.Switch_U16_Num = 0;

                            this.Switch_U17_Num = 3;
                            this.Switch_U18_Num = 0;
                            this.Switch_U20_Num = 0;
                            this.Switch_U22_Num = 3;
                        }
                        else if ((Frequency > 2400) & (Frequency <= 3000))
                        {
                            this.Switch_U11_Num = 3;
                            this.Switch_U13_Num = 0;
                            this.Switch_U15_Num = 0;
                            this.Switch_U16_Num = 3;

                            this.Switch_U17_Num = 2;
                            this.Switch_U22_Num = 2;
                            this.Switch_U25_Num = 1;
                            this.Switch_U26_Num = 1;
                        }
                        else if ((Frequency > 3000) & (Frequency <= 4500))
                        {
                            this.Switch_U11_Num = 2;
                            this.Switch_U16_Num = 2;
                            this.Switch_U23_Num = 0;
                            this.Switch_U24_Num = 0;

                            this.Switch_U17_Num = 2;
                            this.Switch_U22_Num = 2;
                            this.Switch_U25_Num = 0;
                            this.Switch_U26_Num = 0;
                        }
                        else if ((Frequency > 4500) & (Frequency <= 6200))
                        {
                            this.Switch_U11_Num = 1;
                            this.Switch_U16_Num = 1;

                            this.Switch_U17_Num = 1;
                            this.Switch_U22_Num = 1;
                        }
                        else
                        {
                            throw (new Exception("Input frequency Out of range"));
                        }
                        break;
                    }
                case BoardVersion.Cannon20:
                    {
                        // Cannon20 splits the range differently: its lowest band ends at 145 and
                        // has sub-bands that set U78 and U79 together. From 25 to 75 they use
                        // index 0, above 75 to 101 index 1, and above 101 to 145 index 2. The
                        // other Cannon20 bands leave U78 and U79 as they were.
                        if ((Frequency >= 25) & (Frequency <= 145))
                        {
                            this.Switch_U11_Num = 0;
                            this.Switch_U16_Num = 0;
                            this.Switch_U17_Num = 0;
                            this.Switch_U22_Num = 0;
                            // This band sets U21 and U19 to 1 without reading IsFM.
                            this.Switch_U21_Num = 1;
                            this.Switch_U19_Num = 1;

                            this.Switch_U81_Num = 0;
                            this.Switch_U80_Num = 0;
                            if ((Frequency >= 25) & (Frequency <= 75))
                            {
                                this.Switch_U78_Num = 0;
                                this.Switch_U79_Num = 0;
                            }
                            else if ((Frequency > 75) & (Frequency <= 101))
                            {
                                this.Switch_U78_Num = 1;
                                this.Switch_U79_Num = 1;
                            }
                            else
                            {
                                this.Switch_U78_Num = 2;
                                this.Switch_U79_Num = 2;
                            }
                        }
                        else if ((Frequency > 145) & (Frequency <= 220))
                        {
                            this.Switch_U11_Num = 0;
                            this.Switch_U12_Num = 1;
                            this.Switch_U14_Num = 1;
                            this.Switch_U16_Num = 0;

                            this.Switch_U17_Num = 0;
                            this.Switch_U19_Num = 0;
                            this.Switch_U21_Num = 0;
                            this.Switch_U22_Num = 0;

                            // U81 and U80 use index 0 up to 350 and index 1 above it.
                            this.Switch_U81_Num = 0;
                            this.Switch_U80_Num = 0;
                        }
                        else if ((Frequency > 220) & (Frequency <= 350))
                        {
                            this.Switch_U11_Num = 3;
                            this.Switch_U13_Num = 3;
                            this.Switch_U15_Num = 3;
                            this.Switch_U16_Num = 3;

                            this.Switch_U17_Num = 0;
                            this.Switch_U19_Num = 2;
                            this.Switch_U21_Num = 2;
                            this.Switch_U22_Num = 0;

                            this.Switch_U81_Num = 0;
                            this.Switch_U80_Num = 0;
                        }
                        else if ((Frequency > 350) & (Frequency <= 580))
                        {
                            this.Switch_U11_Num = 2;
                            this.Switch_U16_Num = 2;
                            this.Switch_U23_Num = 1;
                            this.Switch_U24_Num = 1;

                            this.Switch_U17_Num = 3;
                            this.Switch_U18_Num = 3;
                            this.Switch_U20_Num = 3;
                            this.Switch_U22_Num = 3;

                            this.Switch_U81_Num = 1;
                            this.Switch_U80_Num = 1;
                        }
                        else if ((Frequency > 580) & (Frequency <= 750))
                        {
                            this.Switch_U11_Num = 3;
                            this.Switch_U13_Num = 1;
                            this.Switch_U15_Num = 1;
                            this.Switch_U16_Num = 3;

                            this.Switch_U17_Num = 3;
                            this.Switch_U18_Num = 2;
                            this.Switch_U20_Num = 2;
                            this.Switch_U22_Num = 3;

                            this.Switch_U81_Num = 1;
                            this.Switch_U80_Num = 1;
                        }
                        else if ((Frequency > 750) & (Frequency <= 1040))
                        {
                            this.Switch_U11_Num = 3;
                            this.Switch_U13_Num = 2;
                            this.Switch_U15_Num = 2;
                            this.Switch_U16_Num = 3;

                            this.Switch_U17_Num = 3;
                            this.Switch_U18_Num = 1;
                            this.Switch_U20_Num = 1;
                            this.Switch_U22_Num = 3;

                            this.Switch_U81_Num = 1;
                            this.Switch_U80_Num = 1;
                        }
                        else if ((Frequency > 1040) & (Frequency <= 1700))
                        {
                            this.Switch_U11_Num = 0;
                            this.Switch_U12_Num = 2;
                            this.Switch_U14_Num = 2;
                            this.Switch_U16_Num = 0;

                            this.Switch_U17_Num = 0;
                            this.Switch_U19_Num = 3;
                            this.Switch_U21_Num = 3;
                            this.Switch_U22_Num = 0;

                            this.Switch_U81_Num = 1;
                            this.Switch_U80_Num = 1;
                        }
                        else if ((Frequency > 1700) & (Frequency <= 2400))
                        {
                            this.Switch_U11_Num = 0;
                            this.Switch_U12_Num = 3;
                            this.Switch_U14_Num = 3;
                            this.Switch_U16_Num = 0;

                            this.Switch_U17_Num = 3;
                            this.Switch_U18_Num = 0;
                            this.Switch_U20_Num = 0;
                            this.Switch_U22_Num = 3;

                            this.Switch_U81_Num = 1;
                            this.Switch_U80_Num = 1;
                        }
                        else if ((Frequency > 2400) & (Frequency <= 3000))
                        {
                            this.Switch_U11_Num = 3;
                            this.Switch_U13_Num = 0;
                            this.Switch_U15_Num = 0;
                            this.Switch_U16_Num = 3;

                            this.Switch_U17_Num = 2;
                            this.Switch_U22_Num = 2;
                            this.Switch_U25_Num = 1;
                            this.Switch_U26_Num = 1;

                            this.Switch_U81_Num = 1;
                            this.Switch_U80_Num = 1;
                        }
                        else if ((Frequency > 3000) & (Frequency <= 4500))
                        {
                            this.Switch_U11_Num = 2;
                            this.Switch_U16_Num = 2;
                            this.Switch_U23_Num = 0;
                            this.Switch_U24_Num = 0;

                            this.Switch_U17_Num = 2;
                            this.Switch_U22_Num = 2;
                            this.Switch_U25_Num = 0;
                            this.Switch_U26_Num = 0;

                            this.Switch_U81_Num = 1;
                            this.Switch_U80_Num = 1;
                        }
                        else if ((Frequency > 4500) & (Frequency <= 6200))
                        {
                            this.Switch_U11_Num = 1;
                            this.Switch_U16_Num = 1;

                            this.Switch_U17_Num = 1;
                            this.Switch_U22_Num = 1;

                            this.Switch_U81_Num = 1;
                            this.Switch_U80_Num = 1;
                        }
                        else
                        {
                            throw (new Exception("Input frequency Out of range"));
                        }
                        break;
                    }
            }
            // LOControl is written before RfControl, and both use the Num fields just set.
            this.LOControl_Write();
            this.RfControl_Write();
        }
        
        public void LO2_REF_Write()
        {
            // Every LO2_REF method writes send mask 1 before its words, while the PLL methods use
            // 2 and DAC_Write uses DAC_MASK. The twenty fixed words are then written in array
            // order.
            string LO2_REF_SEND_MASK = "00000001";
            String[] LO2_REF_Register = new String[20]{ "00000040",
                                                        "02000004",
                                                        "04000004",
                                                        "0A002C50",
                                                        "0A00C140",
                                                        "0A00FC20",
                                                        "0A001130",                                                        
                                                        "0A000000",
                                                        "0C401694",
                                                        "0E00029A",
                                                        "11837DFE",
                                                        "12B27FFE",
                                                        "1400408C",
                                                        "160F8042",
                                                        "18000000",
                                                        "1A000000",
                                                        "1C000000",
                                                        "1E000102",
                                                        "06000078",
                                                        "08000000" };
            this.Write_Data(LO2_REF_SEND_MASK, this.Send_Mask_address);
            for (int i = 0; i < LO2_REF_Register.Length; i++)
            {
                this.Write_Data(LO2_REF_Register[i], this.LO2_REF_address);
            }
            if (TriggerOrInstantMode)
            {
                this.Write_Data(DAC_COMMAND_TRG, Command_Reg_address);
            }
        }

        public void LO2_REF_Output_set()
        {
            // Frequency, reference and R count come from LO2_REF_value[0..2]. Entries [6] and [7]
            // become codes through 3 - v/3 and 1 - v/3, using integer division of the whole part:
            // the defaults of 0 give a DIVA code of 3 and a PDM code of 1, while 3 gives 2 and 0.
            double Frequency = (double)LO2_REF_value[0];
            double REF = (double)LO2_REF_value[1];
            int RCount = (int)LO2_REF_value[2];
            double OutputFreq;
            int Divider_Code, RANGE_Code;
            int LO2_DIVA_Code = 0;
            int INT, FRAC;
            int temp_write = 0;
            int LOADCommand_Code = 16;
            int LO_PDM = 0;
            string[] LO2_REF_Register = new string[5];
            string LO_SEND_MASK = "00000001";
            LO2_DIVA_Code = 3 - (int)(LO2_REF_value[6] / 3);
            LO_PDM = 1 - (int)(LO2_REF_value[7] / 3);

            // The divider brings the frequency fed to INT and FRAC into range. Above 3000 the
            // frequency is halved and RANGE_Code is 1. From 48 up to 1500 it is multiplied by
            // twice the whole part of 1500/frequency: 100 gives 30 and 3000, 700 gives 4 and 2800.
            // Below 48 it is multiplied by 62. From 1500 to 3000 it is used as is.
            if (Frequency > 3000)
            {
                Divider_Code = 1;
                RANGE_Code = 1;
                OutputFreq = Frequency / 2;
            }
            else if ((Frequency >= 48) && (Frequency < 1500))
            {
                Divider_Code = (int)(1500 / Frequency) * 2;
                RANGE_Code = 0;
                OutputFreq = Frequency * Divider_Code;
            }
            else if (Frequency < 48)
            {
                Divider_Code = 62;
                RANGE_Code = 0;
                OutputFreq = Frequency * Divider_Code;
            }
            else
            {
                Divider_Code = 1;
                RANGE_Code = 0;
                OutputFreq = Frequency;
            }
            this.Write_Data(LO_SEND_MASK, this.Send_Mask_address);
            LO2_REF_Register[2] = this.ComLODataHMC(0, 5, 0);
            // INT is the whole part of OutputFreq*R/REF, and FRAC is the remainder scaled by 2^24
            // and rounded. With the defaults 50, 100 and R 2, the divider is 60, OutputFreq is
            // 3000, INT is 60 and FRAC is 0.
            INT = (int)(OutputFreq * RCount / REF);
            FRAC = (int)((Math.Pow(2, 24) * RCount * (OutputFreq - REF * INT / RCount) / REF) + 0.5);
            LO2_REF_Register[3] = this.ComLODataHMC(0, 3, INT);
            LO2_REF_Register[4] = this.ComLODataHMC(0, 4, FRAC);

            if (RANGE_Code == 1)
            {
                LO2_REF_Register[1] = this.ComLODataHMC(0, 5, 8216);
            }
            else
            {
                LO2_REF_Register[1] = this.ComLODataHMC(0, 5, 8344);
            }
            // The modulo keeps the divider within 6 bits; the largest divider reached here is 62.
            // With PDM 1, DIVA 3 and divider 60 the data is 32768 + 24576 + 7680 + 16 = 65040.
            Divider_Code = Divider_Code % 64;
            temp_write = (LO_PDM << 15) + (LO2_DIVA_Code << 13) + (Divider_Code << 7) + LOADCommand_Code;
            LO2_REF_Register[0] = this.ComLODataHMC(0, 5, temp_write);
            // The words are written in this order: divider word, range word, register 5 with data
            // 0, INT, then FRAC.
            for (int i = 0; i < LO2_REF_Register.Length; i++)
            {
                this.Write_Data(LO2_REF_Register[i], this.LO2_REF_address);
            }
            if (TriggerOrInstantMode)
            {
                this.Write_Data(DAC_COMMAND_TRG, Command_Reg_address);
            }
        }
        /// <summary>
        /// Soif HMC833REF is selected, LO2 output should works on low REF
        /// </summary>
        public void LO2_REF_R_Register_set()
        {
            // Sends the R count from LO2_REF_value[2] as register 2 of the reference chip, after
            // send mask 1.
            int data = (int)LO2_REF_value[2];
            string LO_Command = "";
            this.Write_Data("00000001", this.Send_Mask_address);
            LO_Command = this.ComLODataHMC(0, 2, data);
            this.Write_Data(LO_Command, this.LO2_REF_address);
            if (TriggerOrInstantMode)
            {
                this.Write_Data(DAC_COMMAND_TRG, Command_Reg_address);
            }
        }
        /// <summary>
        /// This function is used to set the charge pump current and off set frequency
        /// </summary>
        public void LO2_REF_ChargePump_set()
        {
            // Builds register 9 data from the current in LO2_REF_value[3] and the offset in [4].
            // The current appears twice, in the low 7 bits and shifted up by 7; DITHREN 100 is
            // ORed in from bit 14 and the offset from bit 23. For current 100 and offset 0 the
            // data is 0x593264. An offset above 1 reaches the address field once ComLODataHMC
            // shifts the data.
            int current = (int)LO2_REF_value[3];
            int F_offset = (int)LO2_REF_value[4];
            int DATA = 0x400000;
            string LO_Command = "";
            this.Write_Data("00000001", this.Send_Mask_address);

            int CPC = current;
            int DITHREN = 100;
            DATA = DATA | (current << 7);
            DATA = DATA | (CPC);
            DATA = DATA | (DITHREN << 14);
            DATA = DATA | (F_offset << 0x17);
            LO_Command = this.ComLODataHMC(0, 9, DATA);
            
            this.Write_Data(LO_Command, this.LO2_REF_address);
            if (TriggerOrInstantMode)
            {
                this.Write_Data(DAC_COMMAND_TRG, Command_Reg_address);
            }
        }
        /// <summary>
        /// Reads the register whose address is in LO2_REF_value[5]. After the read command, bit 1
        /// of the status register is polled up to 10 times, 100 ms apart. On success the
        /// reference-chip register is read back; on time-out a message is shown and an empty string
        /// is returned.
        /// </summary>
        public string LO2_REF_Read()
        {
            int address = (int)LO2_REF_value[5];
            int successread = 0;
            string LO_Command;
            string Status_Reg_value;
            string temp_read_data = "";
            // The mode register is saved and zeroed, and RFUtility is set, for the duration of the
            // read; both are restored whether or not the read succeeds.
            string Mode_Reg_temp = this.Read_Data(Mode_Reg_address);
            this.Write_Data("0", Mode_Reg_address);
            this.Write_Data("1", RFUtility_address);

            LO_Command = this.ComLODataHMC(1, address, 0);
            this.Write_Data(LO_Command, this.LO2_REF_address);
            for (int i = 0; i < 10; i++)
            {

                Status_Reg_value = this.Read_Data(Status_Reg_address);
                int tempread = Convert.ToInt32(Status_Reg_value, 16);
                int temp_mask = tempread & 0x02;
                if (temp_mask == 0x02)
                {
                    successread = 1;
                    break;
                }
                System.Threading.Thread.Sleep(100);
            }
            if (successread == 0)
            {
                this.Write_Data("0", RFUtility_address);
                this.Write_Data(Mode_Reg_temp, Mode_Reg_address);
                MessageBox.Show("Read Status Register failed");
                return "";
            }
            else
            {
                temp_read_data = this.Read_Data(LO2_REF_address);
                this.Write_Data("0", RFUtility_address);
                this.Write_Data(Mode_Reg_temp, Mode_Reg_address);
                return (temp_read_data);
            }

        }
        public void LO2_PLL_Write()
        {

            string[] LO2_PLL_Register_Beagle22 = new String[20]{ "00000040",
                                                        "02000004",
                                                        "04000002",
                                                        "0A002C50",
                                                        "0A00C140",
                                                        "0A001130",
                                                        "0A00C120",
                                                        "0A000000",
                                                        "0C401694",
                                                        "0E00029A",
                                                        "11837DFE",
                                                        "12B27FFE",
                                                        "1400408C",
                                                        "160F8042",
                                                        "18000000",
                                                        "1A000000",
                                                        "1C000000",
                                                        "1E000102",
                                                        "06000064",
                                                        "083476d6" };

            string[] LO2_PLL_Register_Beagle20 = new string[20]{ "00000040",
                                                        "02000004",
                                                        "04000004",
                                                        "0A002C50",
                                                        "0A00C140",
                                                        "0A001130",
                                                        "0A00C120",
                                                        "0A000000",
                                                        "0C401694",
                                                        "0E00029A",
                                                        "11837DFE",
                                                        "12B27FFE",
                                                        "1400408C",
                                                        "160F8042",
                                                        "18000000",
                                                        "1A000000",
                                                        "1C000000",
                                                        "1E000102",
                                                        "06000064",
                                                        "083476d6" };

            // Send mask 2 is the value every LO2_PLL method writes before its words, where the
            // reference methods write 1.
            this.Write_Data("00000002", this.Send_Mask_address);

            // The two tables differ only in their third word. Reference_50MHz picks the Beagle22
            // table when true and the Beagle20 table otherwise, whatever MSOBoardVersion holds.
            if (this.Reference_50MHz)
            {
                for (int i = 0; i < LO2_PLL_Register_Beagle22.Length; i++)
                {
                    this.Write_Data(LO2_PLL_Register_Beagle22[i], this.LO2_PLL_address);
                }
            }
            else
            {
                for (int i = 0; i < LO2_PLL_Register_Beagle20.Length; i++)
                {
                    this.Write_Data(LO2_PLL_Register_Beagle20[i], this.LO2_PLL_address);
                }
            }
            if (TriggerOrInstantMode)
            {
                this.Write_Data(DAC_COMMAND_TRG, Command_Reg_address);
            }
        }

        public void LO2_PLL_Output_set()
        {
            // Tunes the PLL LO2 chip to LO2_PLL_value[0], possibly retuning the reference chip on
            // the way. After choosing the divider it picks the reference, computes INT and FRAC
            // against that reference, sets the charge pump from the result, and writes five words.
            // It may rewrite LO2_PLL_value[1] and LO2_REF_value[0], and it sets LO2_PLL_value[3]
            // and [4].
            double Frequency = (double)LO2_PLL_value[0];
            double REF = (double)LO2_PLL_value[1];
            double PFD_frequency = 50;
            int autocal = (int)LO2_PLL_value[8];
            int RCount = (int)LO2_PLL_value[2];
            double OutputFreq;
            int Divider_Code, RANGE_Code;
            int LO2_DIVA_Code = 0;
            int INT, FRAC;
            int LOADCommand_Code = 16;
            int LO_PDM = 0;
            string[] LO2_PLLps_Register = new string[6];
            string[] LO2_PLL_Register = new string[5];
            string LO_SEND_MASK = "00000002";
            // The DIVA and PDM codes and the divider choice follow the same rules as in
            // LO2_REF_Output_set, applied here to LO2_PLL_value[6], [7] and [0].
            LO2_DIVA_Code = 3 - (int)(LO2_PLL_value[6] / 3);
            LO_PDM = 1 - (int)(LO2_PLL_value[7] / 3);

            if (Frequency > 3000)
            {
                Divider_Code = 1;
                RANGE_Code = 1;
                OutputFreq = Frequency / 2;
            }
            else if ((Frequency >= 48) && (Frequency < 1500))
            {
                Divider_Code = (int)(1500 / Frequency) * 2;
                RANGE_Code = 0;
                OutputFreq = Frequency * Divider_Code;
            }
            else if (Frequency < 48)
            {
                Divider_Code = 62;
                RANGE_Code = 0;
                OutputFreq = Frequency * Divider_Code;
            }
            else
            {
                Divider_Code = 1;
                RANGE_Code = 0;
                OutputFreq = Frequency;
            }
            this.Write_Data(LO_SEND_MASK, this.Send_Mask_address);

            int tempPLLps, spur_comp;
            // With auto-calibration off ([8] = 0), myLOcal's compensation value for OutputFreq is
            // shifted left 8 and put in a register 5 word; with it on, that word carries 0. Either
            // way the word is written third.
            if (autocal == 0)
            {
                spur_comp = myLOcal.compensation(OutputFreq);
                spur_comp = spur_comp << 8;
                LO2_PLLps_Register[2] = this.ComLODataHMC(0, 5, spur_comp);
            }
            else
            {
                LO2_PLLps_Register[2] = this.ComLODataHMC(0, 5, 0);
            }

            // INT is taken against a fixed 50 PFD first, only to find the fractional position
            // INT_fraction. INT is computed again below once the real reference is known.
            INT = (int)(OutputFreq * RCount / PFD_frequency);
            double INT_fraction = OutputFreq * RCount / PFD_frequency - INT;
            decimal Reference_LO = 0;
            if (this.LOCombinedtuningmode)
            {
                // Refchange holds 33 reference values indexed by INT - 29, clamped to 0 to 32, so
                // each INT from 29 to 61 gets its own entry.
                double[] Refchange = new double[]{
                    48.99,49,49.04,48.68,49.09,48.75,49.14,48.82,48.85,48.88,48.05,48.93,48.96,48.98,49,48.26,48.8,48.83,48.85,48.6,48.9,48.92,48.94,48.96,48.98,49,48.59,48.62,48.64,48.66,48.68,48.7,48.89
                };

                // The test catches fractional parts close to, but not equal to, 0 or 1 (within
                // 1/32), 1/2 (within 1/32), and 1/4, 1/3, 2/3, 3/4 (within 1/64). For example,
                // OutputFreq 2501 with R 1 gives 50.02, so INT is 50, the fraction is 0.02 and
                // index 21 sets the reference to 48.92. INT is then recomputed as 51, with a
                // fraction of about 0.124.
                if ((INT_fraction <= 0.03125 && INT_fraction > 0) || (INT_fraction >= 0.96875 && INT_fraction < 1) ||
                    (INT_fraction >= 0.234375 && INT_fraction < 0.25) || (INT_fraction > 0.25 && INT_fraction <= 0.265625) ||
                    (INT_fraction >= 0.3177083333333333 && INT_fraction < 0.3333333333333333) || (INT_fraction > 0.3333333333333333 && INT_fraction <= 0.3489583333333333) ||
                    (INT_fraction >= 0.46875 && INT_fraction < 0.5) || (INT_fraction > 0.5 && INT_fraction <= 0.53125) ||
                    (INT_fraction >= 0.6510416666666666 && INT_fraction < 0.6666666666666666) || (INT_fraction > 0.6666666666666666 && INT_fraction <= 0.6822916666666666) ||
                    (INT_fraction >= 0.734375 && INT_fraction < 0.75) || (INT_fraction > 0.75 && INT_fraction <= 0.765625))
                {
                    int tempPLL_ref = (int)(OutputFreq * RCount / PFD_frequency) - 29;
                    if (tempPLL_ref > (Refchange.Length - 1))
                    {
                        tempPLL_ref = Refchange.Length - 1;
                    }
                    if (tempPLL_ref < 0)
                    {
                        tempPLL_ref = 0;
                    }
                    Reference_LO = (decimal)Refchange[tempPLL_ref];

                    // The reference chip is retuned only when the chosen value differs from
                    // LO2_REF_value[0]. LO2_PLL_value[1] follows it, so later calls compute with
                    // the same reference.
                    if (Reference_LO != LO2_REF_value[0])
                    {
                        LO2_REF_value[0] = Reference_LO;
                        this.LO2_REF_Output_set();
                        LO2_PLL_value[1] = LO2_REF_value[0];
                        REF = (double)LO2_PLL_value[1];
                    }
                    INT = (int)(OutputFreq * RCount / REF);
                    INT_fraction = OutputFreq * RCount / REF - INT;
                    FRAC = (int)(Math.Pow(2, 24) * INT_fraction + 0.5);
                }
                else
                {
                    // Outside the windows the reference goes back to 50, and the reference chip is
                    // retuned if it had been moved.
                    Reference_LO = 50;
                    if (Reference_LO != LO2_REF_value[0])
                    {
                        LO2_REF_value[0] = 50;
                        this.LO2_REF_Output_set();
                        LO2_PLL_value[1] = LO2_REF_value[0];
                        REF = (double)LO2_PLL_value[1];
                    }
                    INT = (int)(OutputFreq * RCount / REF);
                    INT_fraction = OutputFreq * RCount / REF - INT;
                    FRAC = (int)(Math.Pow(2, 24) * INT_fraction + 0.5);
                }
            }
            else
            {
                if (this.Reference_50MHz)
                {
                    Reference_LO = 50;
                    if (Reference_LO != LO2_REF_value[0])
                    {
                        LO2_REF_value[0] = 50;
                        this.LO2_REF_Output_set();
                        LO2_PLL_value[1] = LO2_REF_value[0];
                        REF = (double)LO2_PLL_value[1];
                    }
                }
                else
                {
                    // With Reference_50MHz false the reference is fixed at 100 and the reference
                    // chip is not touched.
                    Reference_LO = 100;
                    LO2_PLL_value[1] = Reference_LO;
                    REF = (double)LO2_PLL_value[1];
                }
                // With the defaults (150, R 1, a 50 reference) the divider is 20, OutputFreq is
                // 3000, INT is 60 and FRAC is 0; the charge pump then gets 127.
                INT = (int)(OutputFreq * RCount / REF);
                INT_fraction = OutputFreq * RCount / REF - INT;
                FRAC = (int)(Math.Pow(2, 24) * INT_fraction + 0.5);
            }


            // The charge-pump current depends on OutputFreq: 100 below 1750, 110 up to 2000, 120
            // up to 2250, and 127 from 2250 up, except 80 when the requested frequency is above
            // 4900. Each branch sets the offset to 0. For example, 5000 halves to 2500, and since
            // 5000 > 4900 the current is 80.
            if (OutputFreq < 1750)
            {
                LO2_PLL_value[3] = 100;
                LO2_PLL_value[4] = 0;
            }
            else if ((OutputFreq >= 1750) && (OutputFreq < 2000))
            {
                LO2_PLL_value[3] = 110;
                LO2_PLL_value[4] = 0;
            }
            else if ((OutputFreq >= 2000) && (OutputFreq < 2250))
            {
                LO2_PLL_value[3] = 120;
                LO2_PLL_value[4] = 0;
            }
            else if ((OutputFreq >= 2250) && (OutputFreq < 2500))
            {
                if (Frequency > 4900)
                {
                    LO2_PLL_value[3] = 80;
                    LO2_PLL_value[4] = 0;
                }
                else
                {
                    LO2_PLL_value[3] = 127;
                    LO2_PLL_value[4] = 0;
                }
            }
            else if ((OutputFreq >= 2500) && (OutputFreq < 2750))
            {
                if (Frequency > 4900)
                {
                    LO2_PLL_value[3] = 80;
                    LO2_PLL_value[4] = 0;
                }
                else
                {
                    LO2_PLL_value[3] = 127;
                    LO2_PLL_value[4] = 0;
                }
            }
            else if (OutputFreq >= 2750)
            {
                if (Frequency > 4900)
                {
                    LO2_PLL_value[3] = 80;
                    LO2_PLL_value[4] = 0;
                }
                else
                {
                    LO2_PLL_value[3] = 127;
                    LO2_PLL_value[4] = 0;
                }
            }
            // The charge pump is written before the tuning words. It rewrites send mask 2 itself,
            // so the words below still follow mask 2.
            this.LO2_PLL_ChargePump_set();
            LO2_PLLps_Register[3] = this.ComLODataHMC(0, 3, INT);
            LO2_PLLps_Register[4] = LO2_PLLps_Register[2];
            LO2_PLLps_Register[5] = this.ComLODataHMC(0, 4, FRAC);

            // The range word's data is 24 when the frequency was halved and 2200 otherwise.
            if (RANGE_Code == 1)
            {
                LO2_PLLps_Register[1] = this.ComLODataHMC(0, 5, 24);
            }
            else
            {
                LO2_PLLps_Register[1] = this.ComLODataHMC(0, 5, 2200);
            }

            Divider_Code = Divider_Code % 64;
            tempPLLps = (LO_PDM << 15) + (LO2_DIVA_Code << 13) + (Divider_Code << 7) + LOADCommand_Code;
            LO2_PLLps_Register[0] = this.ComLODataHMC(0, 5, tempPLLps);
            // The five words are reordered for writing: range word, divider word, the register 5
            // compensation word, INT, then FRAC. The reference method writes its divider word
            // before its range word.
            LO2_PLL_Register[0] = LO2_PLLps_Register[1];
            LO2_PLL_Register[1] = LO2_PLLps_Register[0];
            LO2_PLL_Register[2] = LO2_PLLps_Register[4];
            LO2_PLL_Register[3] = LO2_PLLps_Register[3];
            LO2_PLL_Register[4] = LO2_PLLps_Register[5];
            for (int i = 0; i < LO2_PLL_Register.Length; i++)
            {
                this.Write_Data(LO2_PLL_Register[i], this.LO2_PLL_address);
            }
            if (TriggerOrInstantMode)
            {
                this.Write_Data(DAC_COMMAND_TRG, Command_Reg_address);
            }
        }

        /// <summary>
        /// Soif HMC833REF is selected, LO2 output should works on low REF
        /// </summary>
        public void LO2_PLL_R_Register_set()
        {
            // Sends the R count from LO2_PLL_value[2] as register 2 of the PLL chip, after send
            // mask 2.
            int data = (int)LO2_PLL_value[2];
            string LO_Command = "";
            this.Write_Data("00000002", this.Send_Mask_address);
            LO_Command = this.ComLODataHMC(0, 2, data);
            this.Write_Data(LO_Command, this.LO2_PLL_address);
            if (TriggerOrInstantMode)
            {
                this.Write_Data(DAC_COMMAND_TRG, Command_Reg_address);
            }
        }
        /// <summary>
        /// This function is used to set the charge pump current and off set frequency
        /// </summary>
        public void LO2_PLL_ChargePump_set()
        {
            // Uses the same register 9 layout as LO2_REF_ChargePump_set, fed from LO2_PLL_value[3]
            // and [4]. For current 100 and offset 0 the data is 0x593264. The offset must be 0 or
            // 1, since ComLODataHMC shifts the data one more bit and a larger offset reaches the
            // address field.
            int current = (int)LO2_PLL_value[3];
            int F_offset = (int)LO2_PLL_value[4];
            int DATA = 0x400000;
            string LO_Command = "";
            this.Write_Data("00000002", this.Send_Mask_address);

            int CPC = current;
            int DITHREN = 100;
            DATA = DATA | (current << 7);
            DATA = DATA | (CPC);
            DATA = DATA | (DITHREN << 14);
            DATA = DATA | (F_offset << 0x17);
            LO_Command = this.ComLODataHMC(0, 9, DATA);

            this.Write_Data(LO_Command, this.LO2_PLL_address);
            if (TriggerOrInstantMode)
            {
                this.Write_Data(DAC_COMMAND_TRG, Command_Reg_address);
            }
        }
        /// <summary>
        /// Follows the same sequence as LO2_REF_Read, but against the PLL chip, with the register
        /// address taken from LO2_PLL_value[5]. LO2_PLL_Calibration sets that address to 0x10
        /// before each call.
        /// </summary>
        public string LO2_PLL_Read()
        {
            int address = (int)LO2_PLL_value[5];
            int successread = 0;
            string LO_Command;
            string Status_Reg_value;
            string temp_read_data = "";
            string Mode_Reg_temp = this.Read_Data(Mode_Reg_address);
            this.Write_Data("0", Mode_Reg_address);
            this.Write_Data("1", RFUtility_address);

            LO_Command = this.ComLODataHMC(1, address, 0);
            this.Write_Data(LO_Command, this.LO2_PLL_address);
            for (int i = 0; i < 10; i++)
            {

                Status_Reg_value = this.Read_Data(Status_Reg_address);
                int tempread = Convert.ToInt32(Status_Reg_value, 16);
                int temp_mask = tempread & 0x02;
                if (temp_mask == 0x02)
                {
                    successread = 1;
                    break;
                }
                System.Threading.Thread.Sleep(100);
            }
            if (successread == 0)
            {
                this.Write_Data("0", RFUtility_address);
                this.Write_Data(Mode_Reg_temp, Mode_Reg_address);
                MessageBox.Show("Read Status Register failed");
                return "";
            }
            else
            {
                temp_read_data = this.Read_Data(LO2_PLL_address);
                this.Write_Data("0", RFUtility_address);
                this.Write_Data(Mode_Reg_temp, Mode_Reg_address);
                return (temp_read_data);
            }
        }
        /// <summary>
        /// Using HMC833 to read VCO calibration data, and write into "csv\\Source_LOcaldata.csv"
        /// For beagle 22 LO2, need the instrument is setup in a stable enviornment
        /// such as in an temperature stable stable chamber
        /// </summary>
        public void LO2_PLL_Calibration()
        {
            // After readtestsetting, the point count includes both ends: start 1000, end 2000 and
            // step 100 give 11 points. Auto-calibration is switched on first, so no compensation
            // is applied while tuning. Each point tunes the PLL, reads register 0x10 and stores
            // its hex value beside the frequency, and the arrays go to the calibration CSV at the
            // end. Afterwards LO2_PLL_value[8] stays 1, [5] stays 0x10 and [0] holds the last
            // frequency.
            string LO_File_Source = Application.StartupPath + "\\csv\\Source_LOsetting.csv";
            string LO2_CalData = Application.StartupPath + "\\csv\\Source_LOcaldata.csv";
            myLOcal.readtestsetting(LO_File_Source);

            int NoofFrequency = (int)((myLOcal.endfreq - myLOcal.startfreq) / myLOcal.freqstep) + 1;
            myLOcal.outputfreq = new int[NoofFrequency];
            myLOcal.freq_comp = new int[NoofFrequency];

            double LOfrequency = myLOcal.startfreq;
            LO2_PLL_value[8] = 1;
            this.LO2_VCO_AutoCAL_SW();



            for (int i = 0; i < NoofFrequency; i++)
            {
                LO2_PLL_value[0] = (decimal)LOfrequency;
                // The frequency is truncated to an int before it is stored.
                myLOcal.outputfreq[i] = (int)LOfrequency;
                this.LO2_PLL_Output_set();
                LO2_PLL_value[5] = 0x10;
                string temp_read = this.LO2_PLL_Read();
                myLOcal.freq_comp[i] = Convert.ToInt32(temp_read, 16);
                LOfrequency = LOfrequency + myLOcal.freqstep;
            }
            myLOcal.writedata(LO2_CalData);
        }



        public void LO2_VCO_AutoCAL_SW()
        {
            // With LO2_PLL_value[8] = 0, the calibration CSV is loaded into myLOcal and 1400508C
            // is written in place of 1400408C; the two words differ in one bit. Ininitial_Source
            // calls this before LO2_PLL_Output_set, which then asks myLOcal for compensation.
            int autocal = 0;
            autocal = (int)LO2_PLL_value[8];

            string LO2_CalData = Application.StartupPath + "\\csv\\Source_LOcaldata.csv";
            string temp_PLL = "1400408C";
            string LO_SEND_MASK = "00000002";
            if (autocal == 0)
            {
                myLOcal.readcaldata(LO2_CalData);
                temp_PLL = "1400508C";
            }
            Write_Data(LO_SEND_MASK, Send_Mask_address);
            Write_Data(temp_PLL, LO2_PLL_address);
            if (TriggerOrInstantMode)
            {
                this.Write_Data(DAC_COMMAND_TRG, Command_Reg_address);
            }

        }

        /// <summary>
        /// Mode_Reg_trigger has the same value as DAC_COMMAND_TRG, so this writes the same command
        /// that the other methods send when TriggerOrInstantMode is true.
        /// </summary>
        public void Send_Trigger()
        {
            Write_Data(Mode_Reg_trigger, Command_Reg_address);
        }

        /// <summary>
        /// The word holds the read flag in bit 31, a 6-bit address from bit 25, the data shifted
        /// left one (24 bits), and bit 0 always 0. For example, ComLODataHMC(0, 4, 1000) gives
        /// 0x08000000 + 2000 = 80007d0. A read sets bit 31, so the int is negative and
        /// Convert.ToString returns all 8 two's-complement digits, for example a0000000 for address
        /// 0x10.
        /// </summary>
        private string ComLODataHMC(int ReadorWrite, int LO_Address, int Data)
        {
            int temp_write = 0;
            int write_clock = 0;
            temp_write |= (ReadorWrite << 31);
            temp_write |= LO_Address << 25;
            temp_write |= Data << 1;
            temp_write |= write_clock;
            // The word is rendered as hex without leading zeros.
            string LO_Command = Convert.ToString(temp_write, 16);
            return LO_Command;
        }
        /// <summary>
        /// This function is used to convert string to data packet, for internal use
        /// </summary>
        /// <param name="DataBuffer_string"></param>
        /// <param name="Register_Address"></param>
        /// <param name="Read_Write_Flag"></param>
        /// <returns></returns>
        private byte[] String_To_DataBuffer(string DataBuffer_string, int Register_Address, int Read_Write_Flag)
        {
            // A write gives 6 bytes: the header followed by the 32-bit value, shifted left 3 to
            // fill 48 bits, most significant byte first. A read, or any call with an empty string,
            // gives just the header in 2 bytes. A string longer than 8 characters returns a 1-byte
            // array, which Write_Data treats as failure.
            long DataBuffer = 0;
            // The header is DEBUG_SPI (2) above the 3-bit SPI select field, which holds
            // SOURCE_SPI, then the 6-bit register address and the 1-bit read/write flag; 3+6+1
            // plus the 3 high bits from DEBUG_SPI give the 13-bit READ_BIT_LENGTH.
            DataBuffer = DEBUG_SPI;
            DataBuffer <<= (SOURCE_SPI_BIT_LENGTH);
            DataBuffer += SOURCE_SPI;
            DataBuffer <<= (REGISTER_ADDRESS_BIT_LENGTH);
            DataBuffer += Register_Address;
            DataBuffer <<= (READ_WRITE_Flag_BIT_LENGTH);
            DataBuffer += Read_Write_Flag;
            byte[] DATA_BUFFER;
            int i;
            if ((DataBuffer_string != "") && (Read_Write_Flag == WRITE_Flag))
            {
                if (DataBuffer_string.Length > 8)
                {
                    MessageBox.Show("Input Data is not matched with Bit_length");
                    byte[] error_databuffer = new byte[1];
                    DATA_BUFFER = error_databuffer;
                    return DATA_BUFFER;
                }

                // For example, address 5 with data 1ffff gives the header 0x80A, then
                // 0x80A0001FFFF, and after the 3-bit shift the bytes 40 50 00 0F FF F8.
                DataBuffer = ((DataBuffer << REGISTER_BYTE_LENGTH * 8) + Convert.ToInt64(DataBuffer_string, 16));
                DATA_BUFFER = new byte[DATABUFFER_BYTE_LENGTH];
                DataBuffer <<= (DATABUFFER_BYTE_LENGTH * 8 - DATABUFFER_BIT_LENGTH);
                for (i = 0; i < DATA_BUFFER.Length; i++)
                {
                    DATA_BUFFER[(DATA_BUFFER.Length) - i - 1] = (byte)(DataBuffer >> (i * 8));
                }
                return DATA_BUFFER;
            }
            else
            {
                // For example, a read of address 45 gives the header 2139 (0x85B), which shifts
                // left 3 to 0x42D8 and is sent as 42 D8.
                DataBuffer <<= (2 * 8 - READ_BIT_LENGTH);
                DATA_BUFFER = new byte[2];
                for (i = 0; i < DATA_BUFFER.Length; i++)
                {
                    DATA_BUFFER[(DATA_BUFFER.Length) - i - 1] = (byte)(DataBuffer >> (i * 8));
                }
                return DATA_BUFFER;
            }


        }

        /// <summary>
        /// Returns 1 after handing the frame to Send_data, and 0 for rejected input: an empty
        /// string, a character other than 0-9, A-F or a-f, or more than 8 characters. Each
        /// rejection shows a message box and sends nothing. The value 1 does not depend on what
        /// Send_data did.
        /// </summary>
        public int Write_Data(string DataBuffer_string, int Register_Address)
        {
            int result = 1;
            int result_error = 0;
            if (DataBuffer_string != "")
            {
                for (int i = 0; i < DataBuffer_string.Length; i++)
                {
                    // These ranges are the ASCII codes for 0-9, A-F and a-f.
                    if ((DataBuffer_string[i] > 0x2F & DataBuffer_string[i] < 0x3A) ||
                        (DataBuffer_string[i] > 0x40 & DataBuffer_string[i] < 0x47) ||
                        (DataBuffer_string[i] > 0x60 & DataBuffer_string[i] < 0x67))
                    {

                    }
                    else
                    {
                        MessageBox.Show("Input String error");
                        return result_error;
                    }
                }
                byte[] DataBuffer = String_To_DataBuffer(DataBuffer_string, Register_Address, WRITE_Flag);
                if (DataBuffer.Length > 1)
                    myFTDI.Send_data(DATABUFFER_BIT_LENGTH, DataBuffer, 1, 1, 0, 1);
                else
                {
                    MessageBox.Show("Input String Covert to Data_Buffer fail");
                    return result_error;
                }

            }
            else
            {
                MessageBox.Show("No Input Data");
                return result_error;
            }
            return result;
        }

        /// <summary>
        /// Sends the 2-byte read header and turns each returned byte, in order, into two upper-case
        /// hex digits. A null reply gives an empty string.
        /// </summary>
        public string Read_Data(int Register_Address)
        {
            string return_String = "";
            byte[] DataBuffer = String_To_DataBuffer("", Register_Address, READ_Flag);
            byte[] DataTIn = myFTDI.Read_data(READ_BIT_LENGTH, DataBuffer, 32, 1, 1, 0, 1, 1);
            if (DataTIn != null)
            {
                for (int i = 0; i < DataTIn.Length; i++)
                {
                    return_String = return_String + (String.Format("{0,2:x2}", DataTIn[i])).ToUpper();
                }
            }
            return return_String;
        }

    }
}
