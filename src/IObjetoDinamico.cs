/// <summary>
/// A scenery object whose state lives in Settings.sceneryObjects: RegisterStatus adds its entry, Reset brings it back to it.
/// </summary>
public interface IObjetoDinamico {
	void RegisterStatus();
	void Reset();
}
