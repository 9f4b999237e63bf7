/// <summary>
/// A component that can play sound events: GetEventosSonido lists their full "event:/..." paths
/// (FMODEvents and the dev panel read them to find where each event is used).
/// </summary>
public interface IEventoSonido {
    string[] GetEventosSonido();
}
