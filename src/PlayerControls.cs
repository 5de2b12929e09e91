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
        public InputAction Movement { get; } = new InputAction("Movement");
        public InputAction Jump { get; } = new InputAction("Jump");
        public InputAction RangedAttack { get; } = new InputAction("RangedAttack");
        public InputAction Grenade { get; } = new InputAction("Grenade");
        public InputAction Dash { get; } = new InputAction("Dash");
        public InputAction MouseMovement { get; } = new InputAction("MouseMovement");
        public InputAction Weapon1 { get; } = new InputAction("Weapon1");
        public InputAction Weapon2 { get; } = new InputAction("Weapon2");
        public InputAction WeaponSwapButton { get; } = new InputAction("WeaponSwapButton");
        public InputAction WeaponSwapValue { get; } = new InputAction("WeaponSwapValue");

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
