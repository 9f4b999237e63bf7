/// <summary>
/// A dynamic object that decides whether its essence can be perceived right now.
/// </summary>
public interface IEsenciaDinamica {
	bool IsEssenceActive();
}
