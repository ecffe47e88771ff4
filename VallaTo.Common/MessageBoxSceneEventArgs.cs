/*
 * Event data carrying a message box ID and the option selected.
 */
using System;
using Microsoft.Xna.Framework;

namespace VallaTo.Common
{
    public class MessageBoxSceneEventArgs : EventArgs
    {
        public int MessageBoxID;
        public int OptionSelected;
    }
}
