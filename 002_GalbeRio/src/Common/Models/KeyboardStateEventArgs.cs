/*
 * Event data reporting whether the keyboard is open.
 */
using System;

namespace GalbeRio.Common.Models
{
    public class KeyboardStateEventArgs : EventArgs
    {
        public bool IsOpen { get; set; }
    }
}
