/// <summary>
/// ObjectFSM calls this on a sub-scene's components just before destroying it.
/// </summary>
public interface ISubSceneExitHandler {
    void OnExitState();
}
