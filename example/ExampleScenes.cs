// Registers every scene and prefab the game loads by name, as the Unity editor's assets would hold them.
public static class ExampleScenes
{
    public static void Register()
    {
        LevelScenes.Register();
        MenuScene.Register();
    }
}
