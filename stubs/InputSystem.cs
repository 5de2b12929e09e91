// Stand-in for the Input System (UnityEngine.InputSystem): an action the host presses with a value
// and releases; performed fires while the action is enabled, and for a pass-through action also on
// the release, with the rest value.
using System;

namespace UnityEngine.InputSystem
{
    public enum InputActionType { Value, Button, PassThrough }

    public class InputAction
    {
        public string name;
        public InputActionType type;
        bool isEnabled, pressed;
        object value;
        public event Action<CallbackContext> performed;

        public InputAction(string name = null, InputActionType type = InputActionType.Value) { this.name = name; this.type = type; }
        public void Enable() => isEnabled = true;
        public void Disable() => isEnabled = false;
        public bool IsPressed() => isEnabled && pressed;

        /// <summary>Host side: the control is actuated with value (a Vector2, say; none for a button).</summary>
        public void Press(object value = null)
        {
            pressed = true;
            this.value = value;
            if (isEnabled) performed?.Invoke(new CallbackContext(this));
        }

        /// <summary>Host side: the control is let go; a pass-through action performs with the rest value.</summary>
        public void Release()
        {
            pressed = false;
            if (type != InputActionType.PassThrough) return;
            value = null;
            if (isEnabled) performed?.Invoke(new CallbackContext(this));
        }

        public struct CallbackContext
        {
            readonly InputAction action;
            internal CallbackContext(InputAction action) { this.action = action; }
            public T ReadValue<T>() where T : struct => action?.value is T v ? v : default;
        }
    }
}
