/// <summary>
/// A component that shows texts: GetTextIds lists the ids it uses.
/// </summary>
public interface ITexto {
	string[] GetTextIds();
}
