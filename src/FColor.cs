/// <summary>
/// Colours of the developer console log, as hex strings without '#'.
/// </summary>
public static class FColor
{
    public const string white = "ffffff";
    public const string green = "66ff66";
    public const string blue = "6699ff";
    public const string cyan = "66ffff";
    public const string pink = "ff99e6";
    public const string purple = "cc88ff";
    public const string red = "ff4d4d";
    public const string yellow = "ffe699";
}
