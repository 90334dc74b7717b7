/// <summary>
/// Maps a level's challenge name to the localisation ID of its description.
/// </summary>
public static class scChallengeSystem
{
    public static string GetDescriptionIDForChallenge(string challenge)
    {
        return "CHALLENGE_DESC_" + challenge.ToUpper();
    }
}
