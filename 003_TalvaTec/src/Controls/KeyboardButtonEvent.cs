/*
 * Event arguments that carry whether a key went down or up, and its key code, both fixed at
 * construction.
 */
using System;
using System.Windows;

namespace TalvaTec.Controls
{
    public class KeyboardButtonEvent : EventArgs
    {
        public KeyboardButtonEvent(bool buttonDown, uint keyCode)
        {
            ButtonDown = buttonDown;
            KeyCode = keyCode;
        }

        public bool ButtonDown { get; private set; }
        public uint KeyCode { get; private set; }
    }
}
