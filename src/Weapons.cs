/// <summary>
/// The player's weapons; a weapon is usable once it is in PlayerHandler.weapons.
/// </summary>
public enum Weapons
{
    Pencil,
    Shotgun,
    Ducky
}
