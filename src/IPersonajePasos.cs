/// <summary>
/// The footsteps of a walking character.
/// </summary>
public interface IPersonajePasos {
	void StartSteps(string direction);
	void StopSteps();
	void SetAnimator();
}
