using System;

namespace GarlanixUIUtilities.Helpers
{
    public static class NumberHelper
    {
        /// <summary>"0x0052" and "0052" both give 0x52.</summary>
        public static uint ConvertHexStringToUint(string hex) => Convert.ToUInt32(hex, 16);
    }
}
