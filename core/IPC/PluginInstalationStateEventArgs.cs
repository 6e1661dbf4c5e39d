/*
 * Carries a plugin's name and its installation state, both as text, for an event.
 */
using System;

namespace FenleRix.IPC.Types
{
    public class PluginInstalationStateEventArgs : EventArgs
    {
        public string State { get; set; }
        public string Plugin { get; set; }
    }
}
