/*
 * The first call that passes the range check creates one unnamed job object, kept in job, and puts
 * the current process into it. Every call then sets a hard CPU rate on that job, so later calls
 * only change the cap. Failures and exceptions come back as false.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace IDComponent.Utility
{
    /// <summary>
    /// Caps the CPU use of the service's process (and the programs it starts) with a Windows 8+
    /// job object. Where job objects don't exist the process runs uncapped.
    /// </summary>
    public static class ThrottleCPUUsage
    {
        private const int JobObjectCpuRateControlInformation = 15;
        private const uint JOB_OBJECT_CPU_RATE_CONTROL_ENABLE = 0x1;
        /// <summary>
        /// With HARD_CAP added to ENABLE, the rate is a ceiling the job can't exceed even when the
        /// CPU is otherwise idle.
        /// </summary>
        private const uint JOB_OBJECT_CPU_RATE_CONTROL_HARD_CAP = 0x4;
        private static IntPtr job = IntPtr.Zero;

        [StructLayout(LayoutKind.Sequential)]
        private struct JOBOBJECT_CPU_RATE_CONTROL_INFORMATION
        {
            public uint ControlFlags;
            public uint CpuRate;
        }

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr CreateJobObject(IntPtr attributes, string name);

        [DllImport("kernel32.dll")]
        private static extern bool SetInformationJobObject(IntPtr job, int infoClass, ref JOBOBJECT_CPU_RATE_CONTROL_INFORMATION info, int length);

        [DllImport("kernel32.dll")]
        private static extern bool AssignProcessToJobObject(IntPtr job, IntPtr process);

        /// <summary>Caps the process at percent of the CPU (1-99); 100 or more leaves it uncapped.</summary>
        public static bool ThrottleProcessCPU(int percent)
        {
            // Zero, negatives and 100 or more return false before any job is touched, which leaves
            // an earlier cap in place.
            if (percent < 1 || percent >= 100)
                return false;
            try
            {
                // The handle is static, so the process is placed in the job only once per process
                // lifetime.
                if (job == IntPtr.Zero)
                {
                    job = CreateJobObject(IntPtr.Zero, null);
                    if (!AssignProcessToJobObject(job, Process.GetCurrentProcess().Handle))
                        return false;
                }
                // CpuRate counts hundredths of a percent, so 25 becomes 2500.
                JOBOBJECT_CPU_RATE_CONTROL_INFORMATION info = new JOBOBJECT_CPU_RATE_CONTROL_INFORMATION
                {
                    ControlFlags = JOB_OBJECT_CPU_RATE_CONTROL_ENABLE | JOB_OBJECT_CPU_RATE_CONTROL_HARD_CAP,
                    CpuRate = (uint)(percent * 100)
                };
                return SetInformationJobObject(job, JobObjectCpuRateControlInformation, ref info, Marshal.SizeOf(info));
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
