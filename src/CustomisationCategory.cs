/// <summary>
/// None (0) is what an item with no attribute arguments gets: it is no customisation.
/// </summary>
public enum CustomisationCategory
{
    None = 0,
    Model,
    Trail,
    Material
}
