using UnityEngine;
using System.Collections.Generic;
using System.Linq;

[System.Serializable]
public class ItemCatalogue
{
    private Dictionary<Item, List<ItemMaker>> itemToItemMakerDictionary;
    private Dictionary<Item, List<ItemCooker>> itemToItemCookerDictionary;

    //The delayInitialization parameter is used to create the item catalogue earlier, but the dictionary content later.
    public ItemCatalogue(bool delayInitialization = false)
    {
        // With delayed initialization the lookups are null until Init runs, and any lookup before
        // then throws.
        if(!delayInitialization)
        {
            CreateDictionaries();
        }        
    }

    public void Init()
    {
        // Builds only once; a second Init keeps the existing dictionaries.
        if(itemToItemMakerDictionary == null || itemToItemCookerDictionary == null)
        {
            CreateDictionaries();
        }
    }

    public ItemMaker[] this[Item itemProduced]
    {
        get { return GetItemMakers(itemProduced); }
    }

    /// <summary>
    /// The int argument only distinguishes this indexer so it returns cookers; its value is
    /// ignored.
    /// </summary>
    public ItemCooker[] this[Item itemProduced, int dummy]
    {
        get { return GetItemCookers(itemProduced); }
    }

    public ItemMaker[] GetItemMakers(Item itemProduced)
    {
        // An unknown item gives an empty array, not null. Each call returns a new copy of the
        // list.
        if (!itemToItemMakerDictionary.ContainsKey(itemProduced)) return new ItemMaker[0];

        return itemToItemMakerDictionary[itemProduced].ToArray();
    }

    public ItemCooker[] GetItemCookers(Item itemProduced)
    {
        if (!itemToItemCookerDictionary.ContainsKey(itemProduced)) return new ItemCooker[0];

        return itemToItemCookerDictionary[itemProduced].ToArray();
    }

    private void CreateDictionaries()
    {
        itemToItemMakerDictionary = new Dictionary<Item, List<ItemMaker>>();
        itemToItemCookerDictionary = new Dictionary<Item, List<ItemCooker>>();

        foreach (ItemMaker itemMaker in M.LM.itemMakers)
        {
            AddMakerRecipiesOutputToDictionary(itemMaker);            
        }

        foreach (ItemCooker itemCooker in M.LM.itemCookers)
        {
            // A cooker goes into both maps, so GetItemMakers also returns cookers for items made
            // by their plain recipes.
            AddCookerRecipiesOutputToDictionary(itemCooker);
            AddMakerRecipiesOutputToDictionary(itemCooker);
        }
    }

    private void AddMakerRecipiesOutputToDictionary(ItemMaker itemMaker)
    {
        AddRecipiesOutputToDictionary(itemMaker, itemMaker.recipes, itemToItemMakerDictionary);
    }
    
    private void AddCookerRecipiesOutputToDictionary(ItemCooker itemCooker)
    {
        AddRecipiesOutputToDictionary(itemCooker, itemCooker.cookerRecipes, itemToItemCookerDictionary);
    }

    /// <summary>
    /// Adds recipes to a dictionary, dictionary to store them, using a list so we can fill it down the way (since the item makers are added one per one).
    /// </summary>
    /// <typeparam name="T"> An ItemMaker (either an ItemMaker itself, or an ItemCooker)</typeparam>
    /// <typeparam name="U"> Recipe or subclass of recipe (depending on T)</typeparam>
    /// <param name="makerToAdd"></param>
    /// <param name="recipyList"></param>
    /// <param name="target"></param>
    private void AddRecipiesOutputToDictionary<T, U>(T makerToAdd, IEnumerable<U> recipyList, Dictionary<Item, List<T>> target)
        where T : ItemMaker
        where U : ItemMaker.Recipe
    {
        Item itemProduced = null;

        foreach (U recipe in recipyList)
        {
            itemProduced = recipe.output;

            if (itemProduced != null)
            {
                if (!target.ContainsKey(itemProduced))
                {
                    target.Add(itemProduced, new List<T>());
                }

                target[itemProduced].Add(makerToAdd);
            }
        }
    }
}
