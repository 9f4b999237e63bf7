/// <summary>
/// A depth adjuster with an offset from its object position.
/// </summary>
public interface IAjusteProfundidad {
	float GetOffsetX();
	float GetOffsetY();
}
