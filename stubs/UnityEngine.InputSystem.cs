// Stand-in for Unity's Input System package (UnityEngine.InputSystem): a mouse whose left button
// the host presses and releases, and input actions bound to it.
using System;

namespace UnityEngine.InputSystem
{
    public static class Mouse
    {
        /// <summary>Set by the host: true while the left button is held down.</summary>
        public static bool leftButtonPressed;
    }

    public class InputAction
    {
        readonly string _binding;
        bool _enabled;

        public InputAction(string name, string binding)
        {
            this.name = name;
            _binding = binding;
        }

        public string name { get; }

        public void Enable() => _enabled = true;

        public void Dispose() => _enabled = false;

        /// <summary>1 while the action is enabled and its bound button is held, else 0.</summary>
        public T ReadValue<T>() where T : struct =>
            (T)Convert.ChangeType(_enabled && _binding == "<Mouse>/leftButton" && Mouse.leftButtonPressed ? 1f : 0f, typeof(T));
    }
}
