/*
 * Keeps one named-pipe connection to the device manager in static state. Connect opens the pipe
 * and starts a reader thread, and each Send method formats one line and writes it. Until a Connect
 * succeeds, each send only traces the line.
 */
using GarlanixUIUtilities;
using System;
using System.IO;
using System.IO.Pipes;
using System.Threading;

namespace FenleRix
{
    /// <summary>The device manager connection: one text line per message, each way. With no manager it traces.</summary>
    public static class PostToMgr
    {
        /// <summary>
        /// Null until a connection succeeds; Send checks it to decide between writing the line and
        /// tracing it.
        /// </summary>
        private static StreamWriter _writer;

        /// <summary>Raised on a background thread for each line from the manager.</summary>
        public static event Action<string> LineReceived;

        public static void Connect(string pipeName = "FenleRixManager")
        {
            NamedPipeClientStream pipe = new NamedPipeClientStream(".", pipeName, PipeDirection.InOut, PipeOptions.Asynchronous);
            try
            {
                // Waits at most one second for a listening server; a timeout leaves the class
                // unconnected.
                pipe.Connect(1000);
            }
            catch (TimeoutException ex)
            {
                GarlanixTracer.TraceException(ex);
                return;
            }

            // AutoFlush makes each WriteLine reach the manager at once rather than waiting in the
            // buffer.
            _writer = new StreamWriter(pipe) { AutoFlush = true };
            StreamReader reader = new StreamReader(pipe);
            new Thread(() =>
            {
                string line;
                // ReadLine returns null when the manager closes the pipe, which ends the thread;
                // as a background thread it does not keep the process alive.
                while ((line = reader.ReadLine()) != null)
                {
                    LineReceived?.Invoke(line);
                }
            }) { IsBackground = true }.Start();
        }

        public static void SendGetFnKeyCompatiblePair(uint devId) => Send("GetFnKeyCompatiblePair {0:x}", devId);

        public static void SendGetFlowHostInfo(uint devId) => Send("GetFlowHostInfo {0:x}", devId);

        public static void SendGetHostSwitchInfo(uint devId) => Send("GetHostSwitchInfo {0:x}", devId);

        /// <summary>
        /// When guid is null the last field formats as empty and Send trims the trailing space, so
        /// 0x6b023, 0x1b04, 0 gives "FeatureSettingsChange 6b023 1b04 0000".
        /// </summary>
        public static void SendFeatureSettingsChange(uint devId, ushort featureId, ushort controlId, string guid = null) =>
            Send("FeatureSettingsChange {0:x} {1:x4} {2:x4} {3}", devId, featureId, controlId, guid);

        private static void Send(string format, params object[] args)
        {
            string line = String.Format(format, args).TrimEnd();
            try
            {
                if (_writer != null)
                {
                    _writer.WriteLine(line);
                    return;
                }
            }
            catch (IOException ex)
            {
                // A write failure falls through to the trace below, so the line is reported as not
                // sent.
                GarlanixTracer.TraceException(ex);
            }

            GarlanixTracer.TraceInformation("Not sent: " + line);
        }
    }
}
