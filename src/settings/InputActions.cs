using UnityEngine.InputSystem;

namespace settings
{
    /// <summary>
    /// The class generated from the project's input actions: action map Game with the button
    /// action Tap, bound to the mouse's left button.
    /// </summary>
    public class InputActions
    {
        public GameActions Game { get; } = new GameActions();

        public void Enable() => Game.Enable();

        /// <summary>Disables and releases the actions.</summary>
        public void Dispose() => Game.Tap.Dispose();

        public class GameActions
        {
            public InputAction Tap { get; } = new InputAction("Tap", "<Mouse>/leftButton");

            public void Enable() => Tap.Enable();
        }
    }
}
