// Stand-in for the FTDI USB-to-SPI adapter and the board behind it, a device these machines lack.
// It keeps the board's register file: a write frame stores its 32 data bits under its header less
// the read/write flag, and a read frame returns the word last stored under the same header.
using System.Collections.Generic;

namespace Agilent.NPITestbase.FTDIoperation
{
    public class FTDI_Op
    {
        private const int DATA_BIT_LENGTH = 32;
        private Dictionary<long, byte[]> registers = new Dictionary<long, byte[]>();
        private bool opened = false;

        /// <summary>
        /// Opens the adapter; returns 1 when it is open
        /// </summary>
        public int Init_FDTIDevice(int clock, int port)
        {
            opened = true;
            return 1;
        }

        public void FDTI_close()
        {
            opened = false;
        }

        /// <summary>
        /// Sends a frame of bitLength bits, left-justified in dataBuffer, MSB first: the header, then 32 data bits
        /// </summary>
        public void Send_data(int bitLength, byte[] dataBuffer, int msb, int ve, int cs, int addedClock)
        {
            if (!opened)
            {
                return;
            }
            long frame = Frame(bitLength, dataBuffer);
            byte[] word = new byte[DATA_BIT_LENGTH / 8];
            for (int i = 0; i < word.Length; i++)
            {
                word[word.Length - i - 1] = (byte)(frame >> (i * 8));
            }
            registers[frame >> (DATA_BIT_LENGTH + 1)] = word;
        }

        /// <summary>
        /// Sends a read header of bitLength bits and returns the readBitLength bits read; null while the adapter is closed
        /// </summary>
        public byte[] Read_data(int bitLength, byte[] dataBuffer, int readBitLength, int msb, int ve, int cs, int addedClock, int readEdge)
        {
            if (!opened)
            {
                return null;
            }
            byte[] word;
            if (!registers.TryGetValue(Frame(bitLength, dataBuffer) >> 1, out word))
            {
                word = new byte[readBitLength / 8];
            }
            return (byte[])word.Clone();
        }

        private static long Frame(int bitLength, byte[] dataBuffer)
        {
            long frame = 0;
            foreach (byte b in dataBuffer)
            {
                frame = (frame << 8) + b;
            }
            return frame >> (dataBuffer.Length * 8 - bitLength);
        }
    }
}
