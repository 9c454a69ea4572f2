// Stand-in for Unity's Input System: actions whose value and button the example or the tests set
// in the device's place.
using System;

namespace UnityEngine.InputSystem
{
    public class InputActionReference
    {
        public InputAction action = new InputAction();
    }

    public class InputAction
    {
        private bool enabled;
        private object value;

        public event Action<CallbackContext> started, canceled;

        public void Enable() => enabled = true;

        // A value set before Enable is held, as a stick is, and read once the action is enabled.
        public T ReadValue<T>() => enabled && value is T held ? held : default;

        public void SetValue(object held) => value = held;

        public void Press()
        {
            if (enabled)
            {
                started?.Invoke(new CallbackContext { started = true });
            }
        }

        public void Release()
        {
            if (enabled)
            {
                canceled?.Invoke(new CallbackContext { canceled = true });
            }
        }

        public struct CallbackContext
        {
            public bool started, canceled;
        }
    }
}
