/*
 * Carries one read-only flag telling event handlers whether the network is available after a
 * status change.
 */
using System;

namespace Download
{
    public class NetworkStatusChangedArgs : EventArgs
    {
        private bool isAvailable;

        public NetworkStatusChangedArgs(bool isAvailable)
        {
            this.isAvailable = isAvailable;
        }

        public bool IsAvailable
        {
            get { return isAvailable; }
        }
    }
}
