/// <summary>
/// Marks a component that draws debug lines.
/// </summary>
public interface IDebugLines {
}
