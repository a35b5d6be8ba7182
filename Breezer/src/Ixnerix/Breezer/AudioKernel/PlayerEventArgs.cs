using System;

namespace Ixnerix.Breezer.AudioKernel
{
    public class PlayerEventArgs : EventArgs
    {
        private static readonly PlayerEventArgs empty;
        private readonly bool fromUI;

        static PlayerEventArgs()
        {
            // The shared Empty instance reports FromUI as false, so handlers cannot tell it apart
            // from a non-UI event built with false.
            empty = new PlayerEventArgs(false);
        }

        public PlayerEventArgs(bool fromUI)
        {
            this.fromUI = fromUI;
        }

        public static PlayerEventArgs Empty
        {
            get { return empty; }
        }

        /// <summary>
        /// Returns whether the event was initialised by the UI or not
        /// </summary>
        public bool FromUI
        {
            get { return fromUI; }
        }
    }

}
