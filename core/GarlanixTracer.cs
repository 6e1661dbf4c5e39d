/*
 * Forwards informational messages, and exception text via ToString, to the System.Diagnostics
 * Trace listeners.
 */
using System;
using System.Diagnostics;

namespace GarlanixUIUtilities
{
    public static class GarlanixTracer
    {
        public static void TraceInformation(string message) => Trace.TraceInformation(message);

        public static void TraceException(Exception ex) => Trace.TraceError(ex.ToString());
    }
}
