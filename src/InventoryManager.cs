/*
 * Keeps a client-side copy of the player's inventory and derives the PVP chest slot layout from
 * it. Server calls for fetching, selling, crafting and potion use feed their results through
 * UpdateInventory, which stores the first inventory and merges later ones into it in place.
 * Quantity lookups and the delta methods read and change that cached copy, so UpdateInventory must
 * have run before they are used. Chest slots are kept as a four-entry JSON list in PlayerPrefs
 * under a per-user key; GetPVPChestsConfig rebuilds the list when it no longer matches the held
 * chests, and NewChestReceived and SetChestSlotInfo edit the saved list directly.
 */
using Hail.UI;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using BELNEZA.Client;
using BELNEZA.Client.Gamedata;
using BELNEZA.Client.Model;
using BELNEZA.Client.Service;
using BELNEZA.Events;
using UnityEngine;

/// <summary>
/// Scene singleton; the static Instance points at whichever component ran Awake most recently.
/// </summary>
public class InventoryManager : MonoBehaviour
{
    /// <summary>
    /// Snapshot built by GetPVPChestsConfig: ActiveChests holds one entry per chest unit held, and
    /// ChestConfigs holds one entry per saved slot.
    /// </summary>
    public class PVPChestsConfig
    {
        public List<Product> ActiveChests;
        public InventoryToken ChestToken;
        public bool TimerInProgress;
        public List<ChestSlotController.Config> ChestConfigs;
    }

    /// <summary>
    /// Per-slot record serialized to PlayerPrefs; Id holds a chest product's RecipeName, or an
    /// empty string for a slot with no chest.
    /// </summary>
    public class PrefsChestInfo
    {
        public string Id;
        public int Slot;
        public bool NewChest;
        public ChestSlotController.SlotState State;
    }

    private static InventoryManager _instance;

    private Inventory _inventory;

    public static InventoryManager Instance {  get { return _instance; } }
    public Inventory Inventory { get { return _inventory; } }


    #region Inventory constants

    /// <summary>
    /// Number of chest slots written by CreateAndGetPrefsChestInfo and the exact count
    /// IsPrefsChestInfoValid requires.
    /// </summary>
    private const int MAX_CHEST_SLOTS = 4;


    #endregion

    public void Awake()
    {
        _instance = this;
    }

    /// <summary>
    /// On success the callback receives the cached inventory after merging, not the object the
    /// service returned.
    /// </summary>
    public void GetInventory(Action<ResponseError, Inventory> callback)
    {
        ClientManager.Instance.UserInventoryService.GetInventory((err, inventory) =>
        {
            if (err != null)
            {
                callback(err, null);
            }
            else
            {
                UpdateInventory(inventory);
                
                callback(null, _inventory);
            }
        });
    }
    
    public void SellItem(string itemId, int quantity, Action<ResponseError> callback)
    {
        ClientManager.Instance.UserInventoryService.SellItem(itemId, quantity, (err, result) =>
        {
            UpdateInventoryCallback(callback, err, result);
        });
    }

    public void CraftGem(string gemId, int quantity, Action<ResponseError> callback)
    {
        ClientManager.Instance.UserInventoryService.CraftGem(gemId, quantity, (err, result) =>
        {
            UpdateInventoryCallback(callback, err, result);
        });
    }

    public void UsePotion(string potionId, string targetId, Action<ResponseError> callback)
    {
        ClientManager.Instance.UserInventoryService.UsePotion(potionId, targetId, (err, response) =>
        {
            if (err != null)
            {
                callback(err);
            }
            else
            {
                // The potion response wraps the inventory, so it is unwrapped before merging.
                UpdateInventory(response.Inventory);
                callback(null);
            }
        });
    }

    /// <summary>
    /// Shared completion for SellItem and CraftGem: an error skips the merge, so the cache is left
    /// unchanged when a call fails.
    /// </summary>
    private void UpdateInventoryCallback(Action<ResponseError> callback, ResponseError error, Inventory inventory)
    {
        if (error != null)
        {
            callback(error);
        }
        else
        {
            UpdateInventory(inventory);

            callback(null);
        }
    }

    /// <summary>
    /// Merging in place rather than swapping the object keeps earlier references to Inventory and
    /// its lists pointing at current data.
    /// </summary>
    public void UpdateInventory(Inventory inventory)
    {
        if (_inventory == null)
            _inventory = inventory;
        else
        {
            // Recipes, gems and potions are merged here; tokens are replaced.
            UpdateInventoryItems(inventory.Recipes, _inventory.Recipes);
            UpdateInventoryItems(inventory.Gems, _inventory.Gems);
            UpdateInventoryItems(inventory.Potions, _inventory.Potions);
            _inventory.Tokens = inventory.Tokens;
        }
    }

    /// <summary>
    /// Makes oldItems match updatedItems by ID while keeping the existing item objects. Each list
    /// must have unique IDs, because Dictionary.Add throws on a duplicate key. Example: old [A:2,
    /// B:1] and updated [A:5, C:3] give A set to 5, C appended as the same object, B set to 0 and
    /// removed, leaving [A:5, C:3].
    /// </summary>
    private void UpdateInventoryItems(List<InventoryItem> updatedItems, List<InventoryItem> oldItems)
    {
        Dictionary<string, InventoryItem> oldItemsDict = new Dictionary<string, InventoryItem>();
        for (int i = 0; i < oldItems.Count; i++)
        {
            oldItemsDict.Add(oldItems[i].ID, oldItems[i]);
        }

        Dictionary<string, InventoryItem> updatedItemsDict = new Dictionary<string, InventoryItem>();
        for (int i = 0; i < updatedItems.Count; i++)
        {
            updatedItemsDict.Add(updatedItems[i].ID, updatedItems[i]);
        }

        // Known IDs only take the new quantity, so any other fields on the old object are kept.
        for (int i = 0; i < updatedItems.Count; i++)
        {
            if(!oldItemsDict.ContainsKey(updatedItems[i].ID))
            {
                oldItems.Add(updatedItems[i]);
            }
            else
            {
                oldItemsDict[updatedItems[i].ID].Quantity = updatedItemsDict[updatedItems[i].ID].Quantity;
            }
        }

        List<InventoryItem> itemsToRemove = new List<InventoryItem>();
        for (int i = 0; i < oldItems.Count; i++)
        {
            if(!updatedItemsDict.ContainsKey(oldItems[i].ID))
            {
                // The quantity is zeroed before removal so that anything still holding the removed
                // object sees 0.
                oldItemsDict[oldItems[i].ID].Quantity = 0;
                itemsToRemove.Add(oldItems[i]);
            }
        }

        // Removal is deferred to a second pass so that oldItems is not modified while the loop
        // above indexes into it.
        for (int i = 0; i < itemsToRemove.Count; i++)
        {
            oldItems.Remove(itemsToRemove[i]);
        }
    }

    /// <summary>
    /// Applies quantity deltas rather than absolute values: Recipes [X:2] with {X:3, Y:1} becomes
    /// [X:5, Y:1], and a negative value subtracts. An inventory must already be loaded.
    /// UpdateInventoryGems and UpdateInventoryPotions do the same for their lists.
    /// </summary>
    public void UpdateInventoryRecipes(Dictionary<string, int> updatedRecipes)
    {
        foreach(string key in updatedRecipes.Keys)
        {
            bool added = false;
            for (int i = 0; i < _inventory.Recipes.Count; i++)
            {
                if (_inventory.Recipes[i].ID == key)
                {
                    added = true;
                    _inventory.Recipes[i].Quantity += updatedRecipes[key];
                }
            }

            if (!added)
                _inventory.Recipes.Add(new InventoryItem { ID = key, Quantity = updatedRecipes[key] });
        }
    }

    public void UpdateInventoryGems(Dictionary<string, int> updatedGems)
    {
        foreach (string key in updatedGems.Keys)
        {
            bool added = false;
            for (int i = 0; i < _inventory.Gems.Count; i++)
            {
                if (_inventory.Gems[i].ID == key)
                {
                    added = true;
                    _inventory.Gems[i].Quantity += updatedGems[key];
                }
            }

            if (!added)
                _inventory.Gems.Add(new InventoryItem { ID = key, Quantity = updatedGems[key] });
        }
    }

    public void UpdateInventoryPotions(Dictionary<string, int> updatedPotions)
    {
        foreach (string key in updatedPotions.Keys)
        {
            bool added = false;
            for (int i = 0; i < _inventory.Potions.Count; i++)
            {
                if (_inventory.Potions[i].ID == key)
                {
                    added = true;
                    _inventory.Potions[i].Quantity += updatedPotions[key];
                }
            }

            if (!added)
                _inventory.Potions.Add(new InventoryItem { ID = key, Quantity = updatedPotions[key] });
        }
    }

    /// <summary>
    /// For each gem the player's level allows, checks every required item against held quantities
    /// and stores or clears a GEM_CRAFTING notification keyed by the gem ID. Gems that are null or
    /// above the player's level are left untouched.
    /// </summary>
    private void UpdateGemNotifications()
    {
        bool recipeAvailable = true;
        for (int i = 0; i < GamedataManager.Instance.Gamedata.Gems.Items.Count; i++)
        {
            GemData gemData = GamedataManager.Instance.Gamedata.Gems.Items[i];
            if (gemData == null || gemData.RequiredLevel > ClientManager.Instance.UserStat.Level)
                continue;

            // The flag is reset for each gem so that a missing ingredient for one gem does not
            // carry over to the next.
            recipeAvailable = true;
            for (int j = 0; j < gemData.RequiredItems.Count; j++)
            {
                // GetQuantity searches every category, so the requirement may be a gem, a potion
                // or a recipe.
                if (GetQuantity(gemData.RequiredItems[j].Key) < gemData.RequiredItems[j].GetValue())
                {
                    recipeAvailable = false;
                    break;
                }
            }

            if (recipeAvailable)
            {
                NotificationsManager.Instance.StoreNewNotification(NotificationType.GEM_CRAFTING, gemData.ID, gemData);
            }
            else
            {
                NotificationsManager.Instance.RemoveNotification(NotificationType.GEM_CRAFTING, gemData.ID);
            }
        }
    }

    /// <summary>
    /// Exact-ID lookup that checks Gems, then Potions, then Recipes and returns the first match. It
    /// returns 0 when the inventory is not loaded yet or the ID is absent.
    /// </summary>
    public int GetQuantity(string id)
    {
        if(_inventory != null)
        {
            InventoryItem recipe = _inventory.Gems.Find(n => n.ID.Equals(id));
            if (recipe != null)
                return recipe.Quantity;

            recipe = _inventory.Potions.Find(n => n.ID.Equals(id));
            if (recipe != null)
                return recipe.Quantity;

            recipe = _inventory.Recipes.Find(n => n.ID.Equals(id));
            if (recipe != null)
                return recipe.Quantity;
        }

        return 0;
    }

    /// <summary>
    /// Prefix lookup that returns the quantity of only the first item, in the same category order,
    /// whose ID starts with id, not a sum. For Gems [gem_a:2, gem_b:4] and id "gem_", the result is
    /// 2. An empty id matches the first item found.
    /// </summary>
    public int GetAnyQuantity(string id)
    {
        if (_inventory != null)
        {
            InventoryItem recipe = _inventory.Gems.Find(n => n.ID.StartsWith(id));
            if (recipe != null)
                return recipe.Quantity;

            recipe = _inventory.Potions.Find(n => n.ID.StartsWith(id));
            if (recipe != null)
                return recipe.Quantity;

            recipe = _inventory.Recipes.Find(n => n.ID.StartsWith(id));
            if (recipe != null)
                return recipe.Quantity;
        }

        return 0;
    }

    /// <summary>
    /// Rebuilds the full chest config, which may write PlayerPrefs, and reports whether any slot is
    /// IDLE.
    /// </summary>
    public bool HasAvailableChest()
    {
        PVPChestsConfig pvpChestsConfig = GetPVPChestsConfig();
        if (pvpChestsConfig == null)
            return false;

        List<ChestSlotController.Config> chestConfigs = pvpChestsConfig.ChestConfigs;
        if (chestConfigs == null)
            return false;

        bool hasAvailable = false;
        for (int i = 0; i < chestConfigs.Count; i++)
        {
            ChestSlotController.SlotState state = chestConfigs[i].State;
            if (state == ChestSlotController.SlotState.IDLE)
            {
                hasAvailable = true;
                break;
            }
        }

        return hasAvailable;
    }

    /// <summary>
    /// Returns null until an inventory is loaded. Otherwise the saved slot list is reused if it
    /// still matches the held chests, and is regenerated and saved if it does not.
    /// </summary>
    public PVPChestsConfig GetPVPChestsConfig()
    {
        if (_inventory == null)
            return null;

        PVPChestsConfig chestsConfig = new PVPChestsConfig();

        string chestTokenId = GamedataManager.Instance.Gamedata.Constants.GetPVPChestTokenId();
        chestsConfig.ChestToken = _inventory.GetToken(chestTokenId);

        List<Product> pvpChests = ProductsManager.Instance.FilterByCategory(ProductsManager.ProductCategory.PVP_CHEST);
        chestsConfig.ActiveChests = new List<Product>();
        // A chest product held with quantity 3 is added three times, so ActiveChests counts units,
        // not product types.
        for (int i = 0; i < pvpChests.Count; i++)
        {
            int chestQuantity = GetQuantity(pvpChests[i].RecipeName);
            if(chestQuantity > 0)
            {
                for (int j = 0; j < chestQuantity; j++)
                {
                    chestsConfig.ActiveChests.Add(pvpChests[i]);
                }

                // The timer counts as running only when the token's ReferenceId equals a held
                // chest product's ID and its expiry is later than the current UTC time.
                if(chestsConfig.ChestToken != null && chestsConfig.ChestToken.ReferenceId.Equals(pvpChests[i].ID) &&
                    chestsConfig.ChestToken.ExpiresAt > ClientManager.Instance.GetUTCTime())
                {
                    chestsConfig.TimerInProgress = true;
                }
            }
        }

        // The prefs key includes the user ID so that different accounts on one device keep
        // separate slot layouts.
        string chestConfigPrefsKey = ClientManager.Instance.User.Id + "_CHEST_CONFIGS_PREFS_KEY";
        List<PrefsChestInfo> listPrefsInfo;
        if (PlayerPrefs.HasKey(chestConfigPrefsKey))
        {
            string prefsChestConfigJson = PlayerPrefs.GetString(chestConfigPrefsKey);
            List<PrefsChestInfo> listPrefsChestConfig = JsonConvert.DeserializeObject<List<PrefsChestInfo>>(prefsChestConfigJson);

            if(IsPrefsChestInfoValid(listPrefsChestConfig, chestsConfig.ActiveChests, chestsConfig.ChestToken))
            {
                listPrefsInfo = listPrefsChestConfig;
            }
            else
            {
                listPrefsInfo = CreateAndGetPrefsChestInfo(chestConfigPrefsKey, chestsConfig.ActiveChests,
                    chestsConfig.ChestToken, chestsConfig.TimerInProgress);
            }
        }
        else
        {
            listPrefsInfo = CreateAndGetPrefsChestInfo(chestConfigPrefsKey, chestsConfig.ActiveChests, 
                chestsConfig.ChestToken, chestsConfig.TimerInProgress);
        }

        chestsConfig.ChestConfigs = new List<ChestSlotController.Config>();
        for (int i = 0; i < listPrefsInfo.Count; i++)
        {
            ChestSlotController.Config config = new ChestSlotController.Config();
            config.State = listPrefsInfo[i].State;
            config.Slot = listPrefsInfo[i].Slot;
            config.NewChest = listPrefsInfo[i].NewChest;

            // Slots with an empty Id keep a null Product. When several active entries match, the
            // last one wins; duplicate units are the same Product object.
            if(!string.IsNullOrEmpty(listPrefsInfo[i].Id))
            {
                for (int j = 0; j < chestsConfig.ActiveChests.Count; j++)
                {
                    if(chestsConfig.ActiveChests[j].RecipeName.Equals(listPrefsInfo[i].Id))
                    {
                        config.Product = chestsConfig.ActiveChests[j];
                    }
                }
            }

            // An OPENING slot counts down to the chest token's expiry time.
            if(config.State == ChestSlotController.SlotState.OPENING)
            {
                config.Countdown = chestsConfig.ChestToken.ExpiresAt;
            }

            chestsConfig.ChestConfigs.Add(config);
        }

        return chestsConfig;
    }

    /// <summary>
    /// Checks that the saved list has exactly MAX_CHEST_SLOTS entries. The IDs of entries whose
    /// state is neither UNKNOWN nor NONE must equal the active chests' RecipeNames as a multiset,
    /// and each OPENING entry must match the token's ReferenceId. Example: active [A, A, B] against
    /// saved [A, B, A] counts A:2 and B:1, which both reach 0, so the list is valid. Saved [A, B,
    /// B] leaves A at -1 and B at 1, so it is rejected.
    /// </summary>
    private bool IsPrefsChestInfoValid(List<PrefsChestInfo> prefsInfo, List<Product> activeChests, InventoryToken chestToken)
    {
        if (prefsInfo == null)
            return false;

        if (prefsInfo.Count != MAX_CHEST_SLOTS)
            return false;

        List<string> prefsInfoIds = new List<string>();
        for (int i = 0; i < prefsInfo.Count; i++)
        {
            if(prefsInfo[i].State != ChestSlotController.SlotState.UNKNOWN && 
                prefsInfo[i].State != ChestSlotController.SlotState.NONE)
            {
                prefsInfoIds.Add(prefsInfo[i].Id);
            }

            if(prefsInfo[i].State == ChestSlotController.SlotState.OPENING)
            {
                if(chestToken == null || string.IsNullOrEmpty(chestToken.ReferenceId) || !chestToken.ReferenceId.Equals(prefsInfo[i].Id))
                {
                    return false;
                }
            }
        }

        if (prefsInfoIds.Count != activeChests.Count)
            return false;

        Dictionary<string, int> idsDict = new Dictionary<string, int>();
        for (int i = 0; i < prefsInfoIds.Count; i++)
        {
            if(idsDict.ContainsKey(prefsInfoIds[i]))
            {
                idsDict[prefsInfoIds[i]]++;
            }
            else
            {
                idsDict.Add(prefsInfoIds[i], 1);
            }
        }

        // An active chest whose name was never counted fails at once. Counts left above or below
        // zero are caught by the loop that follows.
        for (int i = 0; i < activeChests.Count; i++)
        {
            if (idsDict.ContainsKey(activeChests[i].RecipeName))
            {
                idsDict[activeChests[i].RecipeName]--;
            }
            else
            {
                return false;
            }
        }

        foreach (string key in idsDict.Keys)
        {
            if (idsDict[key] != 0)
                return false;
        }

        return true;
    }

    /// <summary>
    /// Always writes MAX_CHEST_SLOTS entries. The first active chests fill slots in order, so any
    /// chests beyond four get no slot, and the remaining slots are EMPTY with an empty Id. Only the
    /// first slot matching the token becomes OPENING, or READY if it has expired. Other filled
    /// slots become LOCKED while a timer runs and IDLE otherwise. Example: active [A, B] with an
    /// unexpired token for B and timerInProgress true gives A LOCKED, B OPENING, and two EMPTY
    /// slots.
    /// </summary>
    private List<PrefsChestInfo> CreateAndGetPrefsChestInfo(string prefsKey, List<Product> activeChests, InventoryToken chestToken, bool timerInProgress)
    {
        List<PrefsChestInfo> prefsInfo = new List<PrefsChestInfo>();
        bool openingChestCreated = false;
        for (int i = 0; i < MAX_CHEST_SLOTS; i++)
        {
            PrefsChestInfo info = new PrefsChestInfo();
            info.Slot = i;

            if (i < activeChests.Count)
            {
                info.Id = activeChests[i].RecipeName;
                if(chestToken != null && chestToken.ReferenceId.Equals(info.Id) && !openingChestCreated)
                {
                    if(chestToken.ExpiresAt > ClientManager.Instance.GetUTCTime())
                    {
                        info.State = ChestSlotController.SlotState.OPENING;
                    }
                    else
                    {
                        info.State = ChestSlotController.SlotState.READY;
                    }

                    openingChestCreated = true;
                }
                else if(timerInProgress)
                {
                    info.State = ChestSlotController.SlotState.LOCKED;
                }
                else
                {
                    info.State = ChestSlotController.SlotState.IDLE;
                }
            }
            else
            {
                info.Id = string.Empty;
                info.State = ChestSlotController.SlotState.EMPTY;
            }

            prefsInfo.Add(info);
        }

        // The list is saved right away, so the next GetPVPChestsConfig can reuse it when it still
        // validates.
        string prefsJson = JsonConvert.SerializeObject(prefsInfo);
        PlayerPrefs.SetString(prefsKey, prefsJson);
        PlayerPrefs.Save();

        return prefsInfo;
    }

    /// <summary>
    /// Does nothing until a slot list has been saved. Otherwise the chest goes into the first slot
    /// with an empty Id, marked new, and the list is saved again even if no slot was free.
    /// </summary>
    public void NewChestReceived(string chestId)
    {
        string chestConfigPrefsKey = ClientManager.Instance.User.Id + "_CHEST_CONFIGS_PREFS_KEY";
        if (!PlayerPrefs.HasKey(chestConfigPrefsKey))
            return;

        string prefsChestConfigJson = PlayerPrefs.GetString(chestConfigPrefsKey);
        List<PrefsChestInfo> prefsChestConfigs = JsonConvert.DeserializeObject<List<PrefsChestInfo>>(prefsChestConfigJson);

        bool timerInProgress = false;
        for (int i = 0; i < prefsChestConfigs.Count; i++)
        {
            // A slot that is READY but unopened still counts as a running timer, so the new chest
            // starts LOCKED.
            if(prefsChestConfigs[i].State == ChestSlotController.SlotState.OPENING || 
                prefsChestConfigs[i].State == ChestSlotController.SlotState.READY)
            {
                timerInProgress = true;
            }
        }

        for (int i = 0; i < prefsChestConfigs.Count; i++)
        {
            if(string.IsNullOrEmpty(prefsChestConfigs[i].Id))
            {
                prefsChestConfigs[i].Id = chestId;
                prefsChestConfigs[i].NewChest = true;

                if (timerInProgress)
                {
                    prefsChestConfigs[i].State = ChestSlotController.SlotState.LOCKED;
                }
                else
                {
                    prefsChestConfigs[i].State = ChestSlotController.SlotState.IDLE;
                }
                break;
            }
        }

        prefsChestConfigJson = JsonConvert.SerializeObject(prefsChestConfigs);
        PlayerPrefs.SetString(chestConfigPrefsKey, prefsChestConfigJson);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Writes one slot's product, state and new flag back to prefs, then makes the other slots
    /// agree with the timer state. Does nothing if no slot list has been saved yet.
    /// </summary>
    public void SetChestSlotInfo(ChestSlotController.Config config)
    {
        string chestConfigPrefsKey = ClientManager.Instance.User.Id + "_CHEST_CONFIGS_PREFS_KEY";
        if (!PlayerPrefs.HasKey(chestConfigPrefsKey))
            return;

        string prefsChestConfigJson = PlayerPrefs.GetString(chestConfigPrefsKey);
        List<PrefsChestInfo> prefsChestConfigs = JsonConvert.DeserializeObject<List<PrefsChestInfo>>(prefsChestConfigJson);

        bool timerInProgress = false;
        // The target slot is updated before its own timer check in the same pass, so the check
        // sees the new state.
        for (int i = 0; i < prefsChestConfigs.Count; i++)
        {
            if (i == config.Slot)
            {
                if(config.Product == null || string.IsNullOrEmpty(config.Product.RecipeName))
                {
                    prefsChestConfigs[i].Id = string.Empty;
                }
                else if (!config.Product.RecipeName.Equals(prefsChestConfigs[i].Id))
                {
                    prefsChestConfigs[i].Id = config.Product.RecipeName;
                }

                prefsChestConfigs[i].State = config.State;
                prefsChestConfigs[i].NewChest = config.NewChest;
            }

            if (prefsChestConfigs[i].State == ChestSlotController.SlotState.OPENING ||
                prefsChestConfigs[i].State == ChestSlotController.SlotState.READY)
            {
                timerInProgress = true;
            }
        }

        // Normalizes the other slots: while any slot is OPENING or READY, IDLE becomes LOCKED, and
        // otherwise LOCKED becomes IDLE. Example: when the only OPENING slot is set to EMPTY,
        // every LOCKED slot returns to IDLE.
        for (int i = 0; i < prefsChestConfigs.Count; i++)
        {
            if (timerInProgress)
            {
                if (prefsChestConfigs[i].State == ChestSlotController.SlotState.IDLE)
                {
                    prefsChestConfigs[i].State = ChestSlotController.SlotState.LOCKED;
                }
            }
            else
            {
                if (prefsChestConfigs[i].State == ChestSlotController.SlotState.LOCKED)
                {
                    prefsChestConfigs[i].State = ChestSlotController.SlotState.IDLE;
                }
            }
        }

        prefsChestConfigJson = JsonConvert.SerializeObject(prefsChestConfigs);
        PlayerPrefs.SetString(chestConfigPrefsKey, prefsChestConfigJson);
        PlayerPrefs.Save();
    }
}
