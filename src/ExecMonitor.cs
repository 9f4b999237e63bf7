/// <summary>
/// Lock object of the developer console; count is the number of console coroutines running.
/// </summary>
public class ExecMonitor
{
    public int count;
}
