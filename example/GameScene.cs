// The host's part: the fight's scene (built in the fight's issue).
public static class GameScene
{
    public static void Build() { UnityEngine.Debug.LogError("GameScene is not built yet"); }
}
