/// <summary>
/// Marks a mono handler that GameManager does not parent under itself.
/// </summary>
public interface INonChildMonoGameHandler
{
}
