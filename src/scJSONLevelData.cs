/// <summary>
/// Plain property bag of level, scene, background music and challenge strings.
/// </summary>
public class scJSONLevelData
{
    public string Level { get; set; }
    public string Scene { get; set; }
    public string BackgroudMusic { get; set; }
    public string Challenge { get; set; }
}
