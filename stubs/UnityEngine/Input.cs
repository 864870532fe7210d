// Stand-in for the Unity Input System: no real devices; the host holds actions and sets the
// current keyboard and gamepad, null while absent.
using System;

namespace UnityEngine.InputSystem
{
    public class InputAction
    {
        private object _value;

        public event Action<CallbackContext> started;
        public event Action<CallbackContext> canceled;

        public T ReadValue<T>() where T : struct => _value is T value ? value : default;

        // Stand-in only: the host holds the control at a value, as a device would.
        public void Hold(object value)
        {
            var wasHeld = _value != null;
            _value = value;
            if (!wasHeld)
            {
                started?.Invoke(default);
            }
        }

        public void Release()
        {
            if (_value != null)
            {
                _value = null;
                canceled?.Invoke(default);
            }
        }

        public struct CallbackContext
        {
        }
    }

    public class InputActionReference : Object
    {
        public InputAction action { get; private set; }

        public static InputActionReference Create(InputAction action) => new InputActionReference { action = action };
    }

    public class ButtonControl
    {
        public string displayName { get; set; }
    }

    public class Keyboard
    {
        public static Keyboard current { get; set; }
        public ButtonControl spaceKey { get; } = new ButtonControl { displayName = "Space" };
    }

    public class Gamepad
    {
        public static Gamepad current { get; set; }
        public ButtonControl buttonSouth { get; } = new ButtonControl { displayName = "Button South" };
    }
}
