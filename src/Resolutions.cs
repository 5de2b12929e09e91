/// <summary>
/// Screen resolutions in dropdown order; the number is the dropdown index and the saved value.
/// </summary>
public enum Resolutions
{
    r_1280x720,
    r_1440x900,
    r_1920x1080,
    r_2560x1440
}
