using System.Collections;

/// <summary>
/// An object that opens the monolith interface (InterfazMonolitoScript) with its essences.
/// </summary>
public interface IMonolitoAntano {
	string[] GetEsencias();
	ObjetoScript GetMonolito();
	void SetStatus(string status, bool save = true);
	IEnumerator EsenciasCompletas();
	void AbrirInterfaz();
}
