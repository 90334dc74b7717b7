/// <summary>
/// The ship customisation in use: the resource names of the selected ship model, trail and
/// material, which scRocket loads in a level, and the last selection made of unlocked items, which
/// is what gets saved. A locked item may be selected to preview it on the customisation screen; it
/// is never saved, and LoadSaveData drops it.
/// </summary>
public static class scPlayerCustomisationStorer
{
    public static string m_selectedShipModel;
    public static string m_selectedShipTrail;
    public static string m_selectedShipMaterial;

    public static string m_lastUnlockedSelectedShipModel;
    public static string m_lastUnlockedselectedShipTrail;
    public static string m_lastUnlockedselectedShipMaterial;

    /// <summary>
    /// Run when the save data is loaded (scController.GameDataInstance), so a level started without the
    /// menu flies the saved ship. The saved CurrentShipModel/Trail/Material, or for a profile that never saved one the item
    /// of that category unlocked by default.
    /// </summary>
    public static void LoadSaveData()
    {
        scGameData gameData = scController.GameDataInstance;

        m_selectedShipModel = SavedOrDefault(gameData.CurrentShipModel, CustomisationCategory.Model);
        m_selectedShipTrail = SavedOrDefault(gameData.CurrentShipTrail, CustomisationCategory.Trail);
        m_selectedShipMaterial = SavedOrDefault(gameData.CurrentShipMaterial, CustomisationCategory.Material);

        m_lastUnlockedSelectedShipModel = m_selectedShipModel;
        m_lastUnlockedselectedShipTrail = m_selectedShipTrail;
        m_lastUnlockedselectedShipMaterial = m_selectedShipMaterial;

        // A dropped preview must not stay marked on the customisation screen.
        scCustomisationButton.buttonClickedCallBack(false);
    }

    /// <summary>
    /// With unlocked true the last unlocked selection is saved as the current ship; a selection
    /// that includes a locked item (unlocked false) saves nothing.
    /// </summary>
    public static void CustomisationEdited(bool unlocked)
    {
        if (unlocked)
        {
            scGameData gameData = scController.GameDataInstance;

            gameData.CurrentShipModel = m_lastUnlockedSelectedShipModel;
            gameData.CurrentShipTrail = m_lastUnlockedselectedShipTrail;
            gameData.CurrentShipMaterial = m_lastUnlockedselectedShipMaterial;

            // The CurrentShip setters only update the table; this writes it to the file.
            gameData.SaveGameDataToFile();
        }
    }

    private static string SavedOrDefault(string saved, CustomisationCategory category)
    {
        if (!string.IsNullOrEmpty(saved))
        {
            return saved;
        }

        foreach (scItemKing.Items item in scItemKing.GetAllItemsOfCategory(category))
        {
            if (scItemKing.GetUnlockedByDefault(item))
            {
                return scItemKing.GetResourceName(item);
            }
        }

        return saved;
    }
}
