/*
 * Turns keyboard input into character commands for two human players who share one keyboard.
 * InitInputDevice opens a single static DirectInput keyboard device against a window control, and
 * every controller reads from it. GetHumanQuarrelCharacterController hands out one cached
 * controller per key layout. Each read of Commands takes a fresh snapshot from the shared device
 * and maps that layout's seven keys onto a default command set. InitInputDevice should run before
 * Commands is read, or every read returns only defaults.
 */
using System;
using System.Windows.Forms;
using Microsoft.DirectX.DirectInput;
using System.Collections.Generic;

namespace Quarrel
{
    public class HumanQuarrelCharacterController : IQuarrelCharacterController
    {
        public enum KeyBoardSettings
        {
            Player1, Player2
        }

        /// <summary>
        /// Shared by both layouts. It stays null until InitInputDevice succeeds, and it is replaced
        /// if InitInputDevice runs again.
        /// </summary>
        public static Microsoft.DirectX.DirectInput.Device InputDevice = null;

        private readonly KeyBoardSettings _KeyBoardSettings;

        /// <summary>
        /// Private so controllers come only from GetHumanQuarrelCharacterController, which keeps at
        /// most one per layout.
        /// </summary>
        private HumanQuarrelCharacterController(KeyBoardSettings kbs)
        {
            _KeyBoardSettings = kbs;
        }

        /// <summary>
        /// Cache keyed by layout; the initial capacity of 2 matches the two enum values.
        /// </summary>
        private static Dictionary<KeyBoardSettings, HumanQuarrelCharacterController> HumanQuarrelCharacterControllers = new Dictionary<KeyBoardSettings, HumanQuarrelCharacterController>(2);

        public static void InitInputDevice(Control o)
        {
            // A failure is shown to the player and leaves InputDevice null, so Commands then reads
            // no keys instead of throwing in the middle of a fight.
            try
            {
                InputDevice = new Microsoft.DirectX.DirectInput.Device(SystemGuid.Keyboard);
                // NonExclusive leaves the keyboard readable by other programs, and Background
                // keeps keys readable while the window lacks focus, so both players keep control
                // without clicking the window.
                InputDevice.SetCooperativeLevel(o, CooperativeLevelFlags.NonExclusive | CooperativeLevelFlags.Background);
                // The device must be acquired before GetCurrentKeyboardState can return key
                // states.
                InputDevice.Acquire();
            }
            catch (Exception e)
            {
                InputDevice = null;
                MessageBox.Show(e.Message, "Quarrel");
            }
        }

        /// <summary>
        /// Repeated calls with the same layout return the same object: two calls with Player1 yield
        /// one instance, while Player2 gets its own.
        /// </summary>
        public static HumanQuarrelCharacterController GetHumanQuarrelCharacterController(KeyBoardSettings kbs)
        {
            if (HumanQuarrelCharacterControllers.ContainsKey(kbs))
            {
                return HumanQuarrelCharacterControllers[kbs];
            }
            else
            {
                HumanQuarrelCharacterController HC = new HumanQuarrelCharacterController(kbs);
                HumanQuarrelCharacterControllers.Add(kbs, HC);
                return HC;
            }
        }

        /// <summary>
        /// Human input needs no per-frame work, so this ignores its arguments and does nothing.
        /// </summary>
        public void Think(params object[] a)
        {
        }

        public QuarrelCharacterCommands Commands
        {
            get
            {
                // A key that is not held leaves its flag as Default() set it, because the code
                // below only ever sets flags to true.
                QuarrelCharacterCommands ret = QuarrelCharacterCommands.Default();
                // Reads a snapshot of every key held right now, so keys pressed and released
                // between two reads are not seen. Without a device, from InitInputDevice never
                // called or failed, no key is held.
                if (InputDevice == null)
                {
                    return ret;
                }
                Microsoft.DirectX.DirectInput.KeyboardState ks = InputDevice.GetCurrentKeyboardState();
                // Each flag is set on its own, so opposite keys such as A and D held together set
                // both Left and Right; this method does not resolve the conflict.
                switch (_KeyBoardSettings)
                {
                    // W, A, S and D give the directions, and H, J and K give the three actions.
                    case KeyBoardSettings.Player1:
                        if (ks[Microsoft.DirectX.DirectInput.Key.W])
                        {
                            ret.Up = true;
                        }
                        if (ks[Microsoft.DirectX.DirectInput.Key.A])
                        {
                            ret.Left= true;
                        }
                        if (ks[Microsoft.DirectX.DirectInput.Key.D])
                        {
                            ret.Right = true;
                        }
                        if (ks[Microsoft.DirectX.DirectInput.Key.S])
                        {
                            ret.Down = true;
                        }
                        if (ks[Microsoft.DirectX.DirectInput.Key.H])
                        {
                            ret.Action1 = true;
                        }
                        if (ks[Microsoft.DirectX.DirectInput.Key.J])
                        {
                            ret.Action2 = true;
                        }
                        if (ks[Microsoft.DirectX.DirectInput.Key.K])
                        {
                            ret.Action3 = true;
                        }
                        break;
                    // Arrow keys give the directions, and numeric keypad 1, 2 and 3 give the three
                    // actions.
                    case KeyBoardSettings.Player2:
                        if (ks[Microsoft.DirectX.DirectInput.Key.Up])
                        {
                            ret.Up = true;
                        }
                        if (ks[Microsoft.DirectX.DirectInput.Key.Left])
                        {
                            ret.Left= true;
                        }
                        if (ks[Microsoft.DirectX.DirectInput.Key.Right])
                        {
                            ret.Right = true;
                        }
                        if (ks[Microsoft.DirectX.DirectInput.Key.Down])
                        {
                            ret.Down = true;
                        }
                        if (ks[Microsoft.DirectX.DirectInput.Key.NumberPad1])
                        {
                            ret.Action1 = true;
                        }
                        if (ks[Microsoft.DirectX.DirectInput.Key.NumberPad2])
                        {
                            ret.Action2 = true;
                        }
                        if (ks[Microsoft.DirectX.DirectInput.Key.NumberPad3])
                        {
                            ret.Action3 = true;
                        }
                        break;
                    // Reached only when an undefined value has been cast to KeyBoardSettings,
                    // because the constructor accepts any value.
                    default:
                        throw new System.ApplicationException("Incorrect Quarrel.KeyBoardSettings value.");
                }
                return ret;
            }
        }
    }
}
