/*
 * Drives the source board from the command line: it parses a board version, a frequency in MHz and
 * an AT31 attenuation, initialises the board, picks the signal path for that frequency, writes the
 * attenuators and prints three registers as hex. Exit code 0 is success, 1 any thrown error with
 * its message printed, and 2 a wrong argument count.
 */
using System;
using System.Globalization;
using Agilent.NPIM943X.Modulator_and_Source;

namespace Example
{
    class Program
    {
        /// <summary>
        /// Example.exe BoardVersion FrequencyMHz AT31dB, for example Cannon20 2400 10.5
        /// </summary>
        static int Main(string[] args)
        {
            if (args.Length != 3)
            {
                Console.WriteLine("Usage: Example.exe Beagle20|Beagle22|Cannon20 FrequencyMHz AT31dB");
                return 2;
            }
            Register_Source source = new Register_Source();
            try
            {
                source.MSOBoardVersion = (Register_Source.BoardVersion)Enum.Parse(typeof(Register_Source.BoardVersion), args[0]);
                source.Ininitial_Source();
                // Invariant culture keeps "." as the decimal point under any system locale, so
                // "2400.5" parses the same everywhere.
                Register_Source.LO2_PLL_value[0] = decimal.Parse(args[1], CultureInfo.InvariantCulture);
                source.AutoSwitchChannel();
                source.AT31_Atten = double.Parse(args[2], CultureInfo.InvariantCulture);
                source.RfAtten_Write();
                Console.WriteLine("LOControl: " + source.Read_Data(source.LOControl_address));
                Console.WriteLine("RfControl: " + source.Read_Data(source.RfControl_address));
                Console.WriteLine("RfAtten:   " + source.Read_Data(source.RfAtten_address));
                return 0;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                return 1;
            }
            finally
            {
                // Runs on every exit from the try, even when the board version fails to parse
                // before initialisation.
                source.Close_Source();
            }
        }
    }
}
