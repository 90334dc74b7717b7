// The LevelSelect scene (title, main menu, zone and level select, store, customisation) and its prefabs.
public static class MenuScene
{
    public static void Register()
    {
    }
}
