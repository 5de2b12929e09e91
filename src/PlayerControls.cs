/*
 * Holds the game's ten input actions as one PlayerActions group. Enable and Disable on the wrapper
 * forward to the group, which applies the call to each action in turn. Each action is made once,
 * when the wrapper is constructed, so callers that press or read an action get the same instance
 * that Enable turned on.
 */
using UnityEngine.InputSystem;

/// <summary>
/// Wrapper of the game's input actions, in the form the Input System generates for its action asset.
/// </summary>
public class PlayerControls
{
    public PlayerActions Player { get; } = new PlayerActions();

    public void Enable()
    {
        Player.Enable();
    }

    public void Disable()
    {
        Player.Disable();
    }

    public class PlayerActions
    {
        /// <summary>
        /// Three actions are PassThrough and the other seven are Button types.
        /// </summary>
        public InputAction Movement { get; } = new InputAction("Movement", InputActionType.PassThrough);
        public InputAction Jump { get; } = new InputAction("Jump", InputActionType.Button);
        public InputAction RangedAttack { get; } = new InputAction("RangedAttack", InputActionType.Button);
        public InputAction Grenade { get; } = new InputAction("Grenade", InputActionType.Button);
        public InputAction Dash { get; } = new InputAction("Dash", InputActionType.Button);
        public InputAction MouseMovement { get; } = new InputAction("MouseMovement", InputActionType.PassThrough);
        public InputAction Weapon1 { get; } = new InputAction("Weapon1", InputActionType.Button);
        public InputAction Weapon2 { get; } = new InputAction("Weapon2", InputActionType.Button);
        public InputAction WeaponSwapButton { get; } = new InputAction("WeaponSwapButton", InputActionType.Button);
        public InputAction WeaponSwapValue { get; } = new InputAction("WeaponSwapValue", InputActionType.PassThrough);

        /// <summary>
        /// Builds a new array on each call, but from get-only properties fixed at construction, so
        /// Enable and Disable always reach the same ten actions.
        /// </summary>
        private InputAction[] All => new[] { Movement, Jump, RangedAttack, Grenade, Dash, MouseMovement, Weapon1, Weapon2, WeaponSwapButton, WeaponSwapValue };

        public void Enable()
        {
            foreach (InputAction action in All) action.Enable();
        }

        public void Disable()
        {
            foreach (InputAction action in All) action.Disable();
        }
    }
}
