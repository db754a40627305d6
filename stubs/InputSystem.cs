// Stand-in for the Unity engine's input package (UnityEngine.InputSystem): a plain replacement, not
// the engine and no device. The host says, for each frame that EngineHost.Step runs, which buttons
// are down and how far the mouse moved.
using System.Collections.Generic;

namespace UnityEngine.InputSystem
{
    /// <summary>
    /// A key or mouse button.
    /// </summary>
    public class ButtonControl
    {
        private static readonly List<ButtonControl> all = new List<ButtonControl>();
        private bool wasDown;

        public ButtonControl()
        {
            all.Add(this);
        }

        public bool isPressed { get; private set; }

        /// <summary>
        /// Down this frame and not the frame before.
        /// </summary>
        public bool wasPressedThisFrame => isPressed && !wasDown;

        internal static void Advance(ICollection<ButtonControl> down)
        {
            foreach (ButtonControl button in all)
            {
                button.wasDown = button.isPressed;
                button.isPressed = down != null && down.Contains(button);
            }
        }
    }

    /// <summary>
    /// A keyboard key.
    /// </summary>
    public class KeyControl : ButtonControl
    {
    }

    /// <summary>
    /// A 2D value such as the mouse's move.
    /// </summary>
    public class Vector2Control
    {
        internal Vector2 value;

        public Vector2 ReadValue()
        {
            return value;
        }
    }

    /// <summary>
    /// The keys that the game reads.
    /// </summary>
    public class Keyboard
    {
        public static Keyboard current { get; } = new Keyboard();

        public KeyControl eKey { get; } = new KeyControl();
        public KeyControl wKey { get; } = new KeyControl();
        public KeyControl aKey { get; } = new KeyControl();
        public KeyControl sKey { get; } = new KeyControl();
        public KeyControl dKey { get; } = new KeyControl();
        public KeyControl leftShiftKey { get; } = new KeyControl();
        public KeyControl rightShiftKey { get; } = new KeyControl();
        public KeyControl escapeKey { get; } = new KeyControl();
        public KeyControl digit1Key { get; } = new KeyControl();
        public KeyControl digit2Key { get; } = new KeyControl();
        public KeyControl digit3Key { get; } = new KeyControl();
        public KeyControl numpad1Key { get; } = new KeyControl();
        public KeyControl numpad2Key { get; } = new KeyControl();
        public KeyControl numpad3Key { get; } = new KeyControl();
    }

    /// <summary>
    /// The mouse's left button and this frame's move.
    /// </summary>
    public class Mouse
    {
        public static Mouse current { get; } = new Mouse();

        public ButtonControl leftButton { get; } = new ButtonControl();

        public Vector2Control delta { get; } = new Vector2Control();
    }
}
