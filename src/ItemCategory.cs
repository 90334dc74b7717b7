/// <summary>
/// An item's category; Customisation is the only one there is.
/// </summary>
public enum ItemCategory
{
    Customisation
}
