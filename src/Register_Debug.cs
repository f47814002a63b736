using System.Globalization;
using System.Windows.Forms;
using Agilent.NPITestbase.FTDIoperation;
using Agilent.NPIM943X.Modulator_and_Source;

namespace Agilent.NPIM943X.Debug
{
    public class Register_Debug
    {
        /// <summary>
        /// The debug board's value in the 3-bit SPI select field; the source board's is 0
        /// </summary>
        private const int DEBUG_SPI = 2;

        /*Register_Debug_Address*/
        public int Board_Control_address = 3;
        public int PowerSupply_address = 4;
        public int Debug_ABUS_address = 5;
        public int ABUS_Value_address = 6;

        /*Register_RF_Analog_Starter_Address*/
        public int Command_Reg_address = 44;
        public int Status_Reg_address = 45;

        /*Debug communication*/
        public static FTDI_Op myFTDI;

        public int Write_Data(string DataBuffer_string, int Register_Address)
        {
            // Takes 1 to 8 hex digits as Register_Source.Write_Data does: returns 1 when the word
            // is sent and 0 when it is rejected.
            long Data;
            if ((DataBuffer_string.Length > 8) ||
                !long.TryParse(DataBuffer_string, NumberStyles.AllowHexSpecifier, null, out Data))
            {
                MessageBox.Show("Input String error");
                return 0;
            }
            long DataBuffer = (Header(Register_Address, Register_Source.WRITE_Flag) << (Register_Source.REGISTER_BYTE_LENGTH * 8)) + Data;
            myFTDI.Send_data(Register_Source.DATABUFFER_BIT_LENGTH, To_DataBuffer(DataBuffer, Register_Source.DATABUFFER_BYTE_LENGTH,
                Register_Source.DATABUFFER_BIT_LENGTH), 1, 1, 0, 1);
            return 1;
        }

        public string Read_Data(int Register_Address)
        {
            string return_String = "";
            byte[] DataBuffer = To_DataBuffer(Header(Register_Address, Register_Source.READ_Flag), 2, Register_Source.READ_BIT_LENGTH);
            byte[] DataTIn = myFTDI.Read_data(Register_Source.READ_BIT_LENGTH, DataBuffer, 32, 1, 1, 0, 1, 1);
            if (DataTIn != null)
            {
                for (int i = 0; i < DataTIn.Length; i++)
                {
                    return_String = return_String + DataTIn[i].ToString("X2");
                }
            }
            return return_String;
        }

        /// <summary>
        /// The 13-bit header: DEBUG_SPI above the 3-bit SPI select field, which holds DEBUG_SPI
        /// too, then the 6-bit register address and the 1-bit read/write flag
        /// </summary>
        private long Header(int Register_Address, int Read_Write_Flag)
        {
            long DataBuffer = (DEBUG_SPI << Register_Source.SOURCE_SPI_BIT_LENGTH) + DEBUG_SPI;
            DataBuffer = (DataBuffer << Register_Source.REGISTER_ADDRESS_BIT_LENGTH) + Register_Address;
            return (DataBuffer << Register_Source.READ_WRITE_Flag_BIT_LENGTH) + Read_Write_Flag;
        }

        /// <summary>
        /// Left-justifies a frame of Bit_Length bits in Byte_Length bytes, MSB first
        /// </summary>
        private byte[] To_DataBuffer(long DataBuffer, int Byte_Length, int Bit_Length)
        {
            byte[] DATA_BUFFER = new byte[Byte_Length];
            DataBuffer <<= (Byte_Length * 8 - Bit_Length);
            for (int i = 0; i < DATA_BUFFER.Length; i++)
            {
                DATA_BUFFER[(DATA_BUFFER.Length) - i - 1] = (byte)(DataBuffer >> (i * 8));
            }
            return DATA_BUFFER;
        }
    }
}
