// Stand-in for Managed DirectX's DirectInput keyboard device, which no package registry serves.
// It holds only the members that HumanQuarrelCharacterController calls, and reads the keyboard
// through the KeyDown and KeyUp events of the control given to SetCooperativeLevel.
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Microsoft.DirectX.DirectInput
{
    public static class SystemGuid
    {
        public static readonly Guid Keyboard = Guid.NewGuid();
    }

    [Flags]
    public enum CooperativeLevelFlags
    {
        NonExclusive = 2,
        Background = 8
    }

    /// <summary>
    /// Each key has the value of its Windows Forms counterpart.
    /// </summary>
    public enum Key
    {
        W = Keys.W,
        A = Keys.A,
        S = Keys.S,
        D = Keys.D,
        H = Keys.H,
        J = Keys.J,
        K = Keys.K,
        Up = Keys.Up,
        Left = Keys.Left,
        Right = Keys.Right,
        Down = Keys.Down,
        NumberPad1 = Keys.NumPad1,
        NumberPad2 = Keys.NumPad2,
        NumberPad3 = Keys.NumPad3
    }

    /// <summary>
    /// The keys held at the moment the state was taken.
    /// </summary>
    public class KeyboardState
    {
        private readonly HashSet<Keys> held;

        internal KeyboardState(HashSet<Keys> held)
        {
            this.held = new HashSet<Keys>(held);
        }

        public bool this[Key key]
        {
            get { return held.Contains((Keys)key); }
        }
    }

    public class Device
    {
        private readonly HashSet<Keys> held = new HashSet<Keys>();
        private Control control;

        public Device(Guid deviceGuid)
        {
        }

        public void SetCooperativeLevel(Control control, CooperativeLevelFlags flags)
        {
            this.control = control;
        }

        /// <summary>
        /// Starts following the control's keys; a key counts as held from its KeyDown to its KeyUp.
        /// </summary>
        public void Acquire()
        {
            control.KeyDown += (sender, e) => held.Add(e.KeyCode);
            control.KeyUp += (sender, e) => held.Remove(e.KeyCode);
        }

        public KeyboardState GetCurrentKeyboardState()
        {
            return new KeyboardState(held);
        }
    }
}
