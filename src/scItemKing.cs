/*
 * Describes each customisation item as a member of the Items enum. A private attribute on every
 * member holds its category, resource name, price, default-unlock flag and disabled flag. The
 * static getters read that attribute back through EnumHelper and return one field each. The two
 * list builders walk all enum values in order and keep those of one category. They filter on the
 * disabled flag and, for the unlocked list, also on the player's saved unlock state from
 * scController.GameDataInstance. GetIconPath builds a resource path from the item's category and
 * its member name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/**
 * THIS IS A DATABASE YO, SO DO NOT CHANGE IT
 * DOING SO WOULD BREAK BACKWARDS COMPACITYS
 * wherever possible put things at the end of a list
 * 
 * Due to IAP having a limted amount of IDs, you can re-use them, but you'll need to make a new list 
 * of only the new items so that IAP knows what to buy
**/
public class scItemKing  {

    /// <summary>
    /// Metadata attached to every Items member; being private, it is reachable from outside
    /// scItemKing only through the static getters below.
    /// </summary>
    private class ItemTypeAttribute : System.Attribute
    {
        /// <summary>
        /// True hides the item from both list builders here; loops over Enum.GetValues still see
        /// disabled members, so such a loop has to test this flag itself, as both builders below
        /// do.
        /// </summary>
        public bool m_disabled;
        public ItemCategory m_itemCategory;
        public CustomisationCategory m_customisationCategory;
        /// <summary>
        /// String returned by GetResourceName; it differs in form from the member name ("Ship_1"
        /// for Ship1), and GetIconPath uses the member name, not this.
        /// </summary>
        public string m_resourceName;
        /// <summary>
        /// Every current member passes 99.
        /// </summary>
        public int m_iapPrice;
        /// <summary>
        /// When true the item counts as owned in GetAllUnlockedItemsOfCategory whatever the saved
        /// data says; only Ship1, Trail1 and Color1 set it.
        /// </summary>
        public bool m_unlockedByDefault;

        //used for unused items that we don't have resources for
        public ItemTypeAttribute()
        {
            // Parameterless form, used by None: only the disabled flag is set, so the category and
            // price keep their zero defaults, the resource name stays null and unlockedByDefault
            // is false.
            m_disabled = true;
        }
        /// <summary>
        /// The disabled argument defaults to false, which is why the trail entries can pass only
        /// five arguments.
        /// </summary>
        public ItemTypeAttribute(ItemCategory itemCategory, CustomisationCategory customisationCategory, string resourceName, int iapPrice, bool unlockedByDefault, bool disabled = false)
        {
            m_itemCategory = itemCategory;
            m_customisationCategory = customisationCategory;
            m_resourceName = resourceName;
            m_iapPrice = iapPrice;
            m_disabled = disabled;
            m_unlockedByDefault = unlockedByDefault;
        }

    }
    /// <summary>
    /// Members take implicit values by position, starting at 0 with None, so inserting or
    /// reordering a member changes the number of every member after it; the numbers in the names do
    /// not follow positions (Ship5 is value 2).
    /// </summary>
    public enum Items
    {
        /// <summary>
        /// Placeholder at value 0, the default of any Items field; it is disabled, so neither list
        /// builder ever returns it.
        /// </summary>
        [ItemTypeAttribute]
        None,
        [ItemTypeAttribute   (ItemCategory.Customisation, CustomisationCategory.Model,"Ship_1",  99, true, false)]
        Ship1, //descarters ride
        [ItemTypeAttribute   (ItemCategory.Customisation, CustomisationCategory.Model, "Ship_5", 99, false, false)]
        Ship5, //cerene
        [ItemTypeAttribute   (ItemCategory.Customisation, CustomisationCategory.Model, "Ship_7", 99, false, false)]
        Ship7,
        [ItemTypeAttribute   (ItemCategory.Customisation, CustomisationCategory.Model, "Ship_3", 99, false, false)]
        Ship3,
        [ItemTypeAttribute   (ItemCategory.Customisation, CustomisationCategory.Model, "Ship_10", 99, false, false)]
        Ship10, //ball and turret 
        [ItemTypeAttribute   (ItemCategory.Customisation, CustomisationCategory.Model, "Ship_4", 99, false, false)]
        Ship4,
        [ItemTypeAttribute   (ItemCategory.Customisation, CustomisationCategory.Model, "Ship_2", 99, false, false)]
        Ship2,
        [ItemTypeAttribute   (ItemCategory.Customisation, CustomisationCategory.Model, "Ship_6", 99, false, false)]
        Ship6,
        [ItemTypeAttribute   (ItemCategory.Customisation, CustomisationCategory.Model, "Ship_8",  99, false, false)]
        Ship8,
        [ItemTypeAttribute   (ItemCategory.Customisation, CustomisationCategory.Model, "Ship_9",  99, false, false)]
        Ship9, //glasses 
        [ItemTypeAttribute   (ItemCategory.Customisation, CustomisationCategory.Model, "Ship_11", 99, false, false)]
        Ship11,
        [ItemTypeAttribute   (ItemCategory.Customisation, CustomisationCategory.Model, "Ship_12", 99, false, false)]
        Ship12, //lambda
        [ItemTypeAttribute   (ItemCategory.Customisation, CustomisationCategory.Model, "Ship_13", 99, false, false)]
        Ship13,
        [ItemTypeAttribute   (ItemCategory.Customisation, CustomisationCategory.Model, "Ship_14", 99, false, false)]
        Ship14,
        [ItemTypeAttribute   (ItemCategory.Customisation, CustomisationCategory.Model, "Ship_15", 99, false, false)]
        Ship15, //hammer and sickle
        [ItemTypeAttribute   (ItemCategory.Customisation, CustomisationCategory.Model, "Ship_16", 99, false, false)]
        Ship16,
        [ItemTypeAttribute   (ItemCategory.Customisation, CustomisationCategory.Model, "Ship_17", 99, false, false)]
        Ship17,
        [ItemTypeAttribute   (ItemCategory.Customisation, CustomisationCategory.Model, "Ship_18", 99, false, false)]
        Ship18, //buttons
        [ItemTypeAttribute   (ItemCategory.Customisation, CustomisationCategory.Model, "Ship_19", 99, false, false)]
        Ship19, //wolfman
        /// <summary>
        /// An entry whose last argument is true is disabled and left out of both lists, whatever
        /// its unlock state.
        /// </summary>
        [ItemTypeAttribute   (ItemCategory.Customisation, CustomisationCategory.Model, "Ship_20", 99, false, true)]
        Ship20, //dead 
        [ItemTypeAttribute   (ItemCategory.Customisation, CustomisationCategory.Model, "Ship_21", 99,  false, false)]
        Ship21, //trip over 
        [ItemTypeAttribute   (ItemCategory.Customisation, CustomisationCategory.Model, "Ship_22", 99, false, true)]
        Ship22, //Lego
        [ItemTypeAttribute   (ItemCategory.Customisation, CustomisationCategory.Model, "Ship_23", 99, false, false)]
        Ship23, //Doge
        [ItemTypeAttribute   (ItemCategory.Customisation, CustomisationCategory.Model, "Ship_24", 99, false, true)]
        Ship24, //u-pls-halp
        [ItemTypeAttribute   (ItemCategory.Customisation, CustomisationCategory.Model, "Ship_25", 99, false, true)]
        Ship25,
        [ItemTypeAttribute   (ItemCategory.Customisation, CustomisationCategory.Model, "Ship_26", 99, false, true)]
        Ship26, //confused shpper
        [ItemTypeAttribute   (ItemCategory.Customisation, CustomisationCategory.Trail, "Trail_1",  99, true)]
        Trail1, //round and red
        [ItemTypeAttribute   (ItemCategory.Customisation, CustomisationCategory.Trail, "Trail_2",  99, false)]
        Trail2, //wee flags
        [ItemTypeAttribute   (ItemCategory.Customisation, CustomisationCategory.Trail, "Trail_12", 99, false)]
        Trail12,
        [ItemTypeAttribute   (ItemCategory.Customisation, CustomisationCategory.Trail, "Trail_13", 99, false)]
        Trail13,
        [ItemTypeAttribute   (ItemCategory.Customisation, CustomisationCategory.Trail, "Trail_3",  99, false)]
        Trail3, //wiggles
        [ItemTypeAttribute   (ItemCategory.Customisation, CustomisationCategory.Trail, "Trail_5",  99, false)]
        Trail5, //dollar, all of the dollar
        [ItemTypeAttribute   (ItemCategory.Customisation, CustomisationCategory.Trail, "Trail_6",  99, false)]
        Trail6,//dots,
        [ItemTypeAttribute   (ItemCategory.Customisation, CustomisationCategory.Trail, "Trail_4",  99, false)]
        Trail4, //skeleton stripes
        [ItemTypeAttribute   (ItemCategory.Customisation, CustomisationCategory.Trail, "Trail_7",  99, false)]
        Trail7, //eyes
        [ItemTypeAttribute   (ItemCategory.Customisation, CustomisationCategory.Trail, "Trail_8",  99, false)]
        Trail8, //flames
        [ItemTypeAttribute   (ItemCategory.Customisation, CustomisationCategory.Trail, "Trail_9", 99, false)]
        Trail9,//rainbow
        [ItemTypeAttribute   (ItemCategory.Customisation, CustomisationCategory.Trail, "Trail_10", 99, false)]
        Trail10,//flags square
        [ItemTypeAttribute   (ItemCategory.Customisation, CustomisationCategory.Trail, "Trail_11", 99, false)]
        Trail11, //clouds
        [ItemTypeAttribute   (ItemCategory.Customisation, CustomisationCategory.Trail, "Trail_14", 99, false)]
        Trail14,
        [ItemTypeAttribute   (ItemCategory.Customisation, CustomisationCategory.Trail, "Trail_15", 99, false)]
        Trail15,
        [ItemTypeAttribute   (ItemCategory.Customisation, CustomisationCategory.Trail, "Trail_16", 99, false)]
        Trail16,
        [ItemTypeAttribute   (ItemCategory.Customisation, CustomisationCategory.Trail, "Trail_17", 99, false)]
        Trail17,
        [ItemTypeAttribute   (ItemCategory.Customisation, CustomisationCategory.Trail, "Trail_18", 99, false)]
        Trail18,
        [ItemTypeAttribute   (ItemCategory.Customisation, CustomisationCategory.Trail, "Trail_19", 99, false)]
        Trail19,
        [ItemTypeAttribute   (ItemCategory.Customisation, CustomisationCategory.Trail, "Trail_20", 99, false)]
        Trail20, //smile shape
        [ItemTypeAttribute   (ItemCategory.Customisation, CustomisationCategory.Trail, "Trail_21", 99, false)]
        Trail21,
        [ItemTypeAttribute   (ItemCategory.Customisation, CustomisationCategory.Trail, "Trail_22", 99, false)]
        Trail22,	
        [ItemTypeAttribute   (ItemCategory.Customisation, CustomisationCategory.Trail, "Trail_23", 99, false)]
        Trail23, //squad	
        [ItemTypeAttribute   (ItemCategory.Customisation, CustomisationCategory.Trail, "Trail_24", 99, false)]
        Trail24,	
        [ItemTypeAttribute   (ItemCategory.Customisation, CustomisationCategory.Trail, "Trail_25", 99, false)]
        Trail25,	
        [ItemTypeAttribute   (ItemCategory.Customisation, CustomisationCategory.Trail, "Trail_26", 99, false, true)]
        Trail26,
        [ItemTypeAttribute   (ItemCategory.Customisation, CustomisationCategory.Trail, "Trail_27", 99, false)]
        Trail27,
        [ItemTypeAttribute   (ItemCategory.Customisation, CustomisationCategory.Trail, "Trail_28", 99, false, true)]
        Trail28,	
        [ItemTypeAttribute   (ItemCategory.Customisation, CustomisationCategory.Trail, "Trail_29", 99, false, true)]
        Trail29,	
        [ItemTypeAttribute   (ItemCategory.Customisation, CustomisationCategory.Trail, "Trail_30", 99, false, true)]
        Trail30,	
        [ItemTypeAttribute   (ItemCategory.Customisation, CustomisationCategory.Trail, "Trail_31", 99, false, true)]
        Trail31	, //rainbow wiggles
        [ItemTypeAttribute   (ItemCategory.Customisation, CustomisationCategory.Material, "Color_1",  99, true, false)]
        Color1, //Metallic Blue
        [ItemTypeAttribute   (ItemCategory.Customisation, CustomisationCategory.Material, "Color_2",  99, false, false)]
        Color2, //Plaid Blue
        [ItemTypeAttribute   (ItemCategory.Customisation, CustomisationCategory.Material, "Color_3",  99, false, false)]
        Color3, //Plaid Red
        [ItemTypeAttribute   (ItemCategory.Customisation, CustomisationCategory.Material, "Color_4",  99, false, false)]
        Color4, //Galatic Blue
        [ItemTypeAttribute   (ItemCategory.Customisation, CustomisationCategory.Material, "Color_5",  99, false, false)]
        Color5, //Yellow
        [ItemTypeAttribute   (ItemCategory.Customisation, CustomisationCategory.Material, "Color_6",  99, false, false)]
        Color6, //Leopard
        [ItemTypeAttribute   (ItemCategory.Customisation, CustomisationCategory.Material, "Color_7",  99, false, false)]
        Color7, //Jee-
        [ItemTypeAttribute   (ItemCategory.Customisation, CustomisationCategory.Material, "Color_8",  99, false, false)]
        Color8, //Pink
        [ItemTypeAttribute   (ItemCategory.Customisation, CustomisationCategory.Material, "Color_9",  99, false, false)]
        Color9, //leaf
        [ItemTypeAttribute   (ItemCategory.Customisation, CustomisationCategory.Material, "Color_10", 99, false, false)]
        Color10, //squire
        [ItemTypeAttribute   (ItemCategory.Customisation, CustomisationCategory.Material, "Color_11", 99, false, false)]
        Color11, //zebra
        [ItemTypeAttribute   (ItemCategory.Customisation, CustomisationCategory.Material, "Color_12", 99, false, false)]
        Color12, //iridescent
        [ItemTypeAttribute   (ItemCategory.Customisation, CustomisationCategory.Material, "Color_13", 99, false, true)]
        Color13, //gragdient, but with borders
        [ItemTypeAttribute   (ItemCategory.Customisation, CustomisationCategory.Material, "Color_14", 99, false, false)]
        Color14, //gradient
        [ItemTypeAttribute   (ItemCategory.Customisation, CustomisationCategory.Material, "Color_15", 99, false, true)]
        Color15, //chroma_1
        [ItemTypeAttribute   (ItemCategory.Customisation, CustomisationCategory.Material, "Color_16", 99, false, false)]
        Color16, //chroma two
        [ItemTypeAttribute   (ItemCategory.Customisation, CustomisationCategory.Material, "Color_17", 99, false, true)]
        Color17,
    }

    /// <summary>
    /// Each getter fetches the member's ItemTypeAttribute through EnumHelper and returns one field;
    /// every Items member carries the attribute, so each lookup has one to read.
    /// </summary>
    public static CustomisationCategory GetCustomisationCategory(Items item)
    {
        return EnumHelper.GetAttributeOfType<ItemTypeAttribute>(item).m_customisationCategory;
    }
    
    /// <summary>
    /// For None this returns null, since the parameterless attribute constructor leaves the name
    /// unset.
    /// </summary>
    public static string GetResourceName(Items item)
    {
        return EnumHelper.GetAttributeOfType<ItemTypeAttribute>(item).m_resourceName;
    }

    /// <summary>
    /// Reports only the static default; the saved unlock state lives in
    /// scController.GameDataInstance and is checked separately.
    /// </summary>
    public static bool GetUnlockedByDefault(Items item)
    {
        return EnumHelper.GetAttributeOfType<ItemTypeAttribute>(item).m_unlockedByDefault;
    }

    /// <summary>
    /// True for None and for every member built with disabled set to true.
    /// </summary>
    public static bool GetDisabled(Items item)
    {
        return EnumHelper.GetAttributeOfType<ItemTypeAttribute>(item).m_disabled;
    }

    /// <summary>
    /// Builds "Icons/", then a category folder, then the member name; for example, Trail12 gives
    /// "Icons/Trail/Trail12" and Color3 gives "Icons/Material/Color3".
    /// </summary>
    public static string GetIconPath(Items item)
    {
        string path = "Icons/";

        // A category other than these three adds no folder, so the name lands directly under
        // "Icons/".
        switch(GetCustomisationCategory(item))
        {
            case CustomisationCategory.Material:
                path += "Material/";
                break;
            case CustomisationCategory.Model:
                path += "Ship/";
                break;
            case CustomisationCategory.Trail:
                path += "Trail/";
                break;
        }

        // Uses the member name from ToString, not m_resourceName, so renaming a member moves its
        // icon path.
        path+= item.ToString();

        return path;
    }

    /// <summary>
    /// Returns every enabled item of the category, owned or not, in declaration order, because
    /// Enum.GetValues sorts by value and the values follow position.
    /// </summary>
    public static List<Items> GetAllItemsOfCategory(CustomisationCategory category)
    {
        List<Items> itemsOfCategory = new List<Items>();

        foreach (Items item in Enum.GetValues(typeof(Items)))
        {
            // The disabled flag is checked first, so None and disabled entries are dropped before
            // their category is read.
            if (!GetDisabled(item))
            {
                if (GetCustomisationCategory(item) == category)
                {
                    itemsOfCategory.Add(item);
                }
            }
        }

        return itemsOfCategory;
    }

    /// <summary>
    /// Returns the enabled items of the category that the player owns or that are unlocked by
    /// default; with nothing bought, Model gives [Ship1], Trail gives [Trail1] and Material gives
    /// [Color1].
    /// </summary>
    public static List<Items> GetAllUnlockedItemsOfCategory(CustomisationCategory category)
    {
        List<Items> itemsOfCategory = new List<Items>();

        foreach (Items item in Enum.GetValues(typeof(Items)))
        {
            if (GetCustomisationCategory(item) == category)
            {
                // The saved unlock state is queried first for each item in the category, and the
                // default flag matters only when that returns false.
                if (scController.GameDataInstance.GetItemUnlocked(item) || GetUnlockedByDefault(item))
                {
                    // Disabled is tested last, so an item that was unlocked before being disabled
                    // is still left out.
                    if (!GetDisabled(item))
                    {
                        itemsOfCategory.Add(item);
                    }
                }
            }
        }

        return itemsOfCategory;
    }
}
