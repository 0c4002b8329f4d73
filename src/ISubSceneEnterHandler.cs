/// <summary>
/// ObjectFSM calls this on a sub-scene's components right after activating it.
/// </summary>
public interface ISubSceneEnterHandler {
    void OnEnterState();
}
