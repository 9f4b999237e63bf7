/// <summary>
/// An object whose scenery transitions depend on its state.
/// </summary>
public interface IAjusteTransiciones {
	string ObtenerTransiciones();
	void ReajustarTransiciones();
}
