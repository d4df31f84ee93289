/*
 * Builds a machine code from WMI by joining the processor ID with the baseboard serial number, in
 * that order.
 */
using System.Management;

namespace PeltaVio.Utils
{
    public class MachineIdUtil
    {
        /// <summary>
        /// 获取机器码：CPU序列号加主板序列号，通过WMI读取
        /// </summary>
        public static string getMNum()
        {
            return ReadWmi("Win32_Processor", "ProcessorId") + ReadWmi("Win32_BaseBoard", "SerialNumber");
        }

        private static string ReadWmi(string wmiClass, string property)
        {
            string value = "";
            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT " + property + " FROM " + wmiClass))
            {
                // Each matching object's value is trimmed and appended; a null property adds
                // nothing, and no match leaves the result empty.
                foreach (ManagementObject obj in searcher.Get())
                {
                    value += obj[property]?.ToString().Trim();
                }
            }
            return value;
        }
    }
}
