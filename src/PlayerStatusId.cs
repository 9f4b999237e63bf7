/// <summary>
/// Status ids shared by several objects.
/// </summary>
public static class PlayerStatusId {
	public const string NONE = "NONE";
}
