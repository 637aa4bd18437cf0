/*
 * Snapshot of one process's memory figures, filled in once through the constructor. Sizes are held
 * as Double, while the working-set limits keep their native pointer-sized type. Setters are
 * internal, so code outside this assembly can read the values but not change them.
 */
using System;

namespace Utility.Modules
{
    [Serializable]
    public class MemoryInfo
    {
        /// <summary>
        /// Sizes are Double rather than long, so callers can hold scaled values such as megabytes;
        /// the class itself does no conversion.
        /// </summary>
        private Double virtualMemorySize64;
        private Double workingSet64;
        private Double privateMemorySize64;

        /// <summary>
        /// Kept as IntPtr, the pointer-sized type used by System.Diagnostics.Process for
        /// working-set limits, so its width follows the process bitness.
        /// </summary>
        private IntPtr maxWorkingSet;

        private IntPtr minWorkingSet;

        private Double peakVirtualMemorySize64;

        private Double peakWorkingSet64;

        /// <summary>
        /// Stores each argument unchanged, with no check that peak values are at least the current
        /// ones.
        /// </summary>
        public MemoryInfo(Double virtualMemorySize64, Double workingSet64, Double privateMemorySize64, IntPtr maxWorkingSet, IntPtr minWorkingSet, Double peakVirtualMemorySize64, Double peakWorkingSet64)
        {
            this.virtualMemorySize64 = virtualMemorySize64;
            this.workingSet64 = workingSet64;
            this.privateMemorySize64 = privateMemorySize64;
            this.maxWorkingSet = maxWorkingSet;
            this.minWorkingSet = minWorkingSet;
            this.peakVirtualMemorySize64 = peakVirtualMemorySize64;
            this.peakWorkingSet64 = peakWorkingSet64;

        }

        public Double VirtualMemorySize64
        {
            get { return virtualMemorySize64; }
            internal set { virtualMemorySize64 = value; }
        }

        public Double WorkingSet64
        {
            get { return workingSet64; }
            internal set { workingSet64 = value; }
        }

        public Double PrivateMemorySize64
        {
            get { return privateMemorySize64; }
            internal set { privateMemorySize64 = value; }
        }

        public IntPtr MaxWorkingSet
        {
            get { return maxWorkingSet; }
            internal set { maxWorkingSet = value; }
        }

        public IntPtr MinWorkingSet
        {
            get { return minWorkingSet; }
            internal set { minWorkingSet = value; }
        }

        public Double PeakVirtualMemorySize64
        {
            get { return peakVirtualMemorySize64; }
            internal set { peakVirtualMemorySize64 = value; }
        }

        public Double PeakWorkingSet64
        {
            get { return peakWorkingSet64; }
            internal set { peakWorkingSet64 = value; }
        }
    }
}
