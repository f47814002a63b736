/*
 * Checks the words Register_Source and Register_Debug put on the SPI bus by reading them back from
 * FTDI_Op, which keeps each written word under its header minus the read/write flag, so a read
 * returns the last word written to that board and address, and an unwritten one reads as zeros.
 * Register_Source keeps the adapter and its LO2, DAC and ABUS settings in statics, so the
 * constructor rebuilds them for every test, and the assembly attribute stops parallel runs from
 * sharing them.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Agilent.NPIM943X.Debug;
using Agilent.NPIM943X.Modulator_and_Source;
using Agilent.NPITestbase.FTDIoperation;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Modulator_and_Source.Tests
{
    /// <summary>
    /// Register_Source on the FTDI stand-in; each test gets an open adapter, an empty register file and the default statics
    /// </summary>
    public class SourceBoardTests
    {
        private Register_Source source = new Register_Source();
        /// <summary>
        /// Register_Debug puts SPI select 2 in its header, so its registers are separate entries
        /// from source registers at the same address; tests use it to preset or check debug-board
        /// registers.
        /// </summary>
        private Register_Debug debug = new Register_Debug();

        public SourceBoardTests()
        {
            Register_Source.myFTDI = new FTDI_Op();
            // FTDI_Op drops writes and returns null on reads until it is opened.
            Register_Source.myFTDI.Init_FDTIDevice(4, 0);
            // Both classes share the one adapter, so words either writes are visible to the
            // other's reads.
            Register_Debug.myFTDI = Register_Source.myFTDI;
            // Index 0 is the output frequency in MHz that tests overwrite; the combined tuning
            // test shows PLL index 1 following the reference frequency.
            Register_Source.LO2_REF_value = new decimal[] { 50, 100, 2, 127, 0, 0, 0, 0 };
            Register_Source.LO2_PLL_value = new decimal[] { 150, 50, 1, 100, 0, 0, 0, 0, 1 };
            Register_Source.DAC_value = new decimal[8];
            Register_Source.DAC_Mode = 0;
            Register_Source.ABUS_Select = 0;
        }

        [Fact]
        public void StartUpPowersTheBoardAndProgramsTheSource()
        {
            source.Ininitial_Source();
            // Initialisation must leave debug registers 3 and 4 at their power-up words before the
            // source registers take their start values.
            Assert.Equal("0000000D", debug.Read_Data(debug.Board_Control_address));
            Assert.Equal("0000000F", debug.Read_Data(debug.PowerSupply_address));
            Assert.Equal("0001FFFF", source.Read_Data(source.RfAtten_address));
            Assert.Equal("0001E1D4", source.Read_Data(source.LOControl_address));
            Assert.Equal("0002024A", source.Read_Data(source.RfControl_address));
            Assert.Equal("00370000", source.Read_Data(source.DAC_RAM_address));
            Assert.Equal("08000000", source.Read_Data(source.LO2_PLL_address));

            source.Close_Source();
            // Once closed, a read returns no bytes, and the hex string built from them is empty.
            Assert.Equal("", source.Read_Data(source.RfAtten_address));
        }

        [Fact]
        public void RawRegisterWriteReadsBack()
        {
            // 1 means the hex string passed the 1-to-8-digit check and was sent.
            Assert.Equal(1, source.Write_Data("1234abcd", 20));
            Assert.Equal("1234ABCD", source.Read_Data(20));
            // An address never written reads as four zero bytes.
            Assert.Equal("00000000", source.Read_Data(21));
        }

        [Fact]
        public void RfAttenuatorsPackIntoOneWord()
        {
            source.RfAtten_Write();
            // With nothing set, all four attenuators sit at their maximum, and every field bit
            // reads as one.
            Assert.Equal("0001FFFF", source.Read_Data(source.RfAtten_address));
            source.AT31_Atten = 10.5;
            source.AT38_Atten = 0;
            source.AT34_Atten = 2;
            source.AT32_Atten = 0;
            source.RfAtten_Write();
            // 10.5 dB is 21 half-dB steps, 0x15, and 2 dB is one 2 dB step, seen as 0x1000; the
            // zero AT38 and AT32 add nothing.
            Assert.Equal("00001015", source.Read_Data(source.RfAtten_address));
        }

        /// <summary>
        /// Cases: 10.3 is off the 0.5 step, 32 exceeds 31.5 and 30, 3 is odd for the 2 dB step, and
        /// 15 is neither 0 nor 30.
        /// </summary>
        [Theory]
        [InlineData(10.3, 0, 0, 0, "AT31 input value error, should be 0.5 step,and the value is 0-31.5")]
        [InlineData(0, 32, 0, 0, "AT38 input value error, should be 0.5 step,and the value is 0-31.5")]
        [InlineData(0, 0, 32, 0, "AT34 input value error, should be 2 step,and the value is 0-30")]
        [InlineData(0, 0, 3, 0, "AT34 input value error, should be 2 step,and the value is 0-30")]
        [InlineData(0, 0, 0, 15, "AT32 input value error, should be 30 step,and the value is 0 and 30")]
        public void RfAttenuatorOutOfStepOrRangeWritesNothing(double at31, double at38, double at34, double at32, string message)
        {
            source.AT31_Atten = at31;
            source.AT38_Atten = at38;
            source.AT34_Atten = at34;
            source.AT32_Atten = at32;
            Exception error = Assert.Throws<Exception>(() => source.RfAtten_Write());
            Assert.Equal(message, error.Message);
            // The check throws before any bus write, so the register keeps the zero word of an
            // empty register file.
            Assert.Equal("00000000", source.Read_Data(source.RfAtten_address));
        }

        [Theory]
        [InlineData(false, 1, 1, 0, 0)]
        [InlineData(true, 0, 0, 1, 1)]
        public void BeagleLowBandPathFollowsFM(bool isFM, int u12, int u14, int u19, int u21)
        {
            source.MSOBoardVersion = Register_Source.BoardVersion.Beagle22;
            source.IsFM = isFM;
            Register_Source.LO2_PLL_value[0] = 100;
            source.SwitchChannel();
            Assert.Equal(new[] { u12, u14, u19, u21 },
                new[] { source.Switch_U12_Num, source.Switch_U14_Num, source.Switch_U19_Num, source.Switch_U21_Num });
            // The two paths at the same 100 MHz must give different LOControl words.
            Assert.Equal(isFM ? "0001E1D4" : "0001E5F4", source.Read_Data(source.LOControl_address));
        }

        [Fact]
        public void AutoSwitchChannelSetsTheSynthesizerThenTheSwitches()
        {
            source.MSOBoardVersion = Register_Source.BoardVersion.Beagle20;
            Register_Source.LO2_PLL_value[0] = 5000;
            // At 5000 MHz the synthesizer word is written as well as the switches and RfControl.
            source.AutoSwitchChannel();
            Assert.Equal(1, source.Switch_U11_Num);
            Assert.Equal(1, source.Switch_U22_Num);
            Assert.Equal("08000000", source.Read_Data(source.LO2_PLL_address));
            // U11 and U22 select the path for this frequency.
            Assert.Equal("0002124B", source.Read_Data(source.RfControl_address));
        }

        [Theory]
        [InlineData(50, 0, "00460A0A")]
        [InlineData(90, 1, "007A0A0A")]
        [InlineData(120, 2, "006E0A0A")]
        public void CannonLowestBandSplitsThreeWays(int frequency, int u78, string rfControl)
        {
            source.MSOBoardVersion = Register_Source.BoardVersion.Cannon20;
            Register_Source.LO2_PLL_value[0] = frequency;
            // 50, 90 and 120 MHz land in three sub-bands, with U78 and U79 always moved together.
            source.SwitchChannel();
            Assert.Equal(u78, source.Switch_U78_Num);
            Assert.Equal(u78, source.Switch_U79_Num);
            Assert.Equal(rfControl, source.Read_Data(source.RfControl_address));
        }

        [Theory]
        [InlineData(Register_Source.BoardVersion.Beagle20, 24)]
        [InlineData(Register_Source.BoardVersion.Cannon20, 6201)]
        public void FrequencyOutsideTheBandsWritesNoSwitch(Register_Source.BoardVersion version, int frequency)
        {
            // 24 MHz is below Beagle20's lowest band and 6201 MHz above Cannon20's highest.
            source.MSOBoardVersion = version;
            Register_Source.LO2_PLL_value[0] = frequency;
            Exception error = Assert.Throws<Exception>(() => source.SwitchChannel());
            Assert.Equal("Input frequency Out of range", error.Message);
            // The range check runs before any switch write, so LOControl stays zero.
            Assert.Equal("00000000", source.Read_Data(source.LOControl_address));
        }

        [Fact]
        public void DacWordHoldsModeIndexAndLevel()
        {
            Register_Source.DAC_Mode = 1;
            Register_Source.DAC_value[2] = 0x1234;
            source.DAC_Write(2);
            Assert.Equal("00100004", source.Read_Data(source.Send_Mask_address));
            // Without trigger mode the command register ends at 0x10.
            Assert.Equal("00000010", source.Read_Data(source.Command_Reg_address));
            // Mode 1 appears as 0x100000, index 2 as 0x20000 and the level 0x1234 in the low 16
            // bits.
            Assert.Equal("00121234", source.Read_Data(source.DAC_RAM_address));
        }

        [Fact]
        public void TriggerModeEndsWritesWithTheTriggerCommand()
        {
            source.TriggerOrInstantMode = true;
            source.DAC_Write(0);
            // Trigger mode leaves 1 in the command register instead.
            Assert.Equal("00000001", source.Read_Data(source.Command_Reg_address));
            // Clearing it first shows that Send_Trigger alone writes the 1 again.
            source.Write_Data("0", source.Command_Reg_address);
            source.Send_Trigger();
            Assert.Equal("00000001", source.Read_Data(source.Command_Reg_address));
        }

        [Fact]
        public void Lo2ReferenceSynthesizerWords()
        {
            source.LO2_REF_Write();
            // The reference synthesizer's words go out under send mask 1; the PLL's use mask 2.
            Assert.Equal("08000000", source.Read_Data(source.LO2_REF_address));
            Assert.Equal("00000001", source.Read_Data(source.Send_Mask_address));
            Register_Source.LO2_REF_value[0] = 2010;
            // 2010 MHz is 40.2 times the 50 MHz reference, and the nonzero fraction gives
            // 08666666.
            source.LO2_REF_Output_set();
            Assert.Equal("08666666", source.Read_Data(source.LO2_REF_address));
            source.LO2_REF_R_Register_set();
            Assert.Equal("04000004", source.Read_Data(source.LO2_REF_address));
            source.LO2_REF_ChargePump_set();
            Assert.Equal("12B27FFE", source.Read_Data(source.LO2_REF_address));
        }

        [Theory]
        [InlineData(2010, 120, "08666666")]
        [InlineData(5000, 80, "08000000")]
        [InlineData(1600, 100, "08000000")]
        public void Lo2PllWordsAndChargePumpFollowTheFrequency(int frequency, int current, string fraction)
        {
            source.LO2_PLL_Write();
            Assert.Equal("083476D6", source.Read_Data(source.LO2_PLL_address));
            Register_Source.LO2_PLL_value[0] = frequency;
            // The charge-pump current in index 3 is chosen from the frequency: 120 at 2010, 80 at
            // 5000, 100 at 1600.
            source.LO2_PLL_Output_set();
            Assert.Equal(current, Register_Source.LO2_PLL_value[3]);
            Assert.Equal("00000002", source.Read_Data(source.Send_Mask_address));
            // 5000 and 1600 are whole multiples of 50 (100 and 32) and share the zero-fraction
            // word 08000000, while 2010 gives 08666666.
            Assert.Equal(fraction, source.Read_Data(source.LO2_PLL_address));
            source.LO2_PLL_R_Register_set();
            Assert.Equal("04000002", source.Read_Data(source.LO2_PLL_address));
        }

        [Fact]
        public void CombinedTuningMovesTheReferenceInAFractionWindow()
        {
            source.LOCombinedtuningmode = true;
            Register_Source.LO2_PLL_value[0] = 2013;
            // At 2013 MHz (40.26 × 50) the reference moves to 48.93 MHz and the PLL's index 1
            // follows it.
            source.LO2_PLL_Output_set();
            Assert.Equal(48.93m, Register_Source.LO2_REF_value[0]);
            Assert.Equal(48.93m, Register_Source.LO2_PLL_value[1]);
            Register_Source.LO2_PLL_value[0] = 2010;
            // At 2010 MHz (40.2 × 50) the reference returns to 50 MHz and the fraction word
            // matches the plain tuning case.
            source.LO2_PLL_Output_set();
            Assert.Equal(50m, Register_Source.LO2_REF_value[0]);
            Assert.Equal("08666666", source.Read_Data(source.LO2_PLL_address));
        }

        [Fact]
        public void Lo2ReadsRestoreTheModeRegister()
        {
            // Status register 2 and mode word 1 are preset before the reads.
            source.Write_Data("00000002", source.Status_Reg_address);
            source.Write_Data("00000001", source.Mode_Reg_address);
            Register_Source.LO2_REF_value[5] = 0x10;
            Register_Source.LO2_PLL_value[5] = 0x10;
            Assert.Equal("A0000000", source.LO2_REF_Read());
            Assert.Equal("A0000000", source.LO2_PLL_Read());
            // After both reads the mode register must be back to the preset 1, and RFUtility left
            // zero.
            Assert.Equal("00000001", source.Read_Data(source.Mode_Reg_address));
            Assert.Equal("00000000", source.Read_Data(source.RFUtility_address));
        }

        [Theory]
        [InlineData(0, "    0.750 V", "00000030")]
        [InlineData(7, "   24.982 Degree", "00000037")]
        public void AnalogBusReadsTheDebugBoardAdc(int channel, string reading, string control)
        {
            // The debug board's status and ABUS value registers are preset: 0x8999 must convert to
            // 0.750 V.
            debug.Write_Data("00000001", debug.Status_Reg_address);
            debug.Write_Data("00008999", debug.ABUS_Value_address);
            Register_Source.ABUS_Select = channel;
            Assert.Equal(0.750, source.ABUS_Read_Voltage(), 3);
            // Channel 0 reports volts and channel 7 degrees, each right-aligned with three
            // decimals.
            Assert.Equal(reading, source.ABUS_Read());
            // The control word is 0x30 plus the selected channel.
            Assert.Equal(control, source.Read_Data(source.ABUS_Control_address));
            Assert.Equal("00000000", source.Read_Data(source.Command_Reg_address));
        }

        [Fact]
        public void VcoCalibrationWritesATableThatTheSynthesizerLooksUp()
        {
            // Calibration reads its setting file from the csv folder under Application.StartupPath
            // and writes its table there, so the test copies the setting file in from the test
            // output folder.
            string folder = Path.Combine(Application.StartupPath, "csv");
            bool madeFolder = !Directory.Exists(folder);
            Directory.CreateDirectory(folder);
            string setting = Path.Combine(folder, "Source_LOsetting.csv");
            string caldata = Path.Combine(folder, "Source_LOcaldata.csv");
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "csv", "Source_LOsetting.csv"), setting, true);
            try
            {
                source.Write_Data("00000002", source.Status_Reg_address);
                source.LO2_PLL_Calibration();
                string[] rows = File.ReadAllLines(caldata);
                // A 1500–3000 MHz sweep in 100 MHz steps is (3000 − 1500) / 100 + 1 = 16 rows.
                Assert.Equal(16, rows.Length);
                // Convert.ToInt32 with base 16 reads A0000000 as a negative two's-complement
                // value, -1610612736, which the table must hold.
                Assert.Equal("1500," + Convert.ToInt32("A0000000", 16), rows[0]);
                Assert.StartsWith("3000,", rows[15]);

                Register_Source.LO2_PLL_value[8] = 0;
                // With index 8 cleared, the auto-calibration switch must write 1400508C.
                source.LO2_VCO_AutoCAL_SW();
                Assert.Equal("1400508C", source.Read_Data(source.LO2_PLL_address));
                Register_Source.LO2_PLL_value[0] = 2010;
                // 2010 MHz is now looked up in the written table and still gives 08666666; 20 MHz
                // lies outside it and throws.
                source.LO2_PLL_Output_set();
                Assert.Equal("08666666", source.Read_Data(source.LO2_PLL_address));
                Register_Source.LO2_PLL_value[0] = 20;
                Assert.Throws<Exception>(() => source.LO2_PLL_Output_set());
            }
            finally
            {
                File.Delete(setting);
                File.Delete(caldata);
                // The folder is removed only when this test created it.
                if (madeFolder)
                {
                    Directory.Delete(folder);
                }
            }
        }
    }
}
