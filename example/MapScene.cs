// The host's part: the level map's scene (built in the map's issue).
public static class MapScene
{
    public static void Build() { UnityEngine.Debug.LogError("MapScene is not built yet"); }
}
