// The level scenes, BonusGame0 and the prefabs a level loads.
public static class LevelScenes
{
    public static void Register()
    {
    }
}
