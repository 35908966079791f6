/*
 * Tracks the player's items: three gun slots, eight medicine slots, a list of valuables, and
 * per-item counts kept in dictionaries keyed by the item assets. Pickups enter through the public
 * Add, which dispatches on item type to private overloads, and a gun pickup also grants bullets of
 * its type. Shooting, reloading and healing go through CostBullet, DoReload and CostMedicine,
 * which remove entries that reach zero so that GetCount and CanReload read a missing key as zero.
 * Save flattens the dictionaries and list into InventoryItemInfo records, and Load or LoadSave
 * rebuilds them by looking up each item by its uniqueType.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class Inventory : MonoBehaviour
{
    [SerializeField] private PlayerInteractive playerInteractive;
    [SerializeField] private PlayerUI ui;

    /// <summary>
    /// Load puts each gun at the index given by its weaponLevel and each medicine at its
    /// medicineType, so those enum values must stay below 3 and 8.
    /// </summary>
    [HideInInspector] public GunSO[] gunSlots = new GunSO[3];
    [HideInInspector] public MedicineSO[] medicineSlots = new MedicineSO[8];
    [HideInInspector] public List<ValuableSO> valuablesList = new();
    /// <summary>
    /// Maps each owned gun to the rounds currently loaded in its clip; a key being present is what
    /// marks the gun as owned.
    /// </summary>
    public Dictionary<GunSO, int> gunClipBulletCountDictionary = new();
    public Dictionary<MedicineSO, int> medicineCountDictionary = new();
    /// <summary>
    /// Bullet totals include rounds already loaded in clips, because CostBullet subtracts from both
    /// this total and the clip count.
    /// </summary>
    public Dictionary<BulletSO, int> bulletCountDictionary = new();

    public GunSO GetWeapon(int index)
    {
        return gunSlots[index];
    }

    public MedicineSO GetMedicine(int index)
    {
        return medicineSlots[index];
    }

    public int GetCount(ItemSO itemSO)
    {
        // A missing key counts as zero, and a valuable counts as 1 when held.
        switch (itemSO.type)
        {
            case ItemType.Gun:
                if (!gunClipBulletCountDictionary.ContainsKey((GunSO)itemSO))
                    return 0;
                return gunClipBulletCountDictionary[(GunSO)itemSO];
            case ItemType.Bullet:
                if (!bulletCountDictionary.ContainsKey((BulletSO)itemSO))
                    return 0;
                return bulletCountDictionary[(BulletSO)itemSO];
            case ItemType.Medicine:
                if (!medicineCountDictionary.ContainsKey((MedicineSO)itemSO))
                    return 0;
                return medicineCountDictionary[(MedicineSO)itemSO];
            case ItemType.Valuables:
                if (!valuablesList.Contains((ValuableSO)itemSO))
                    return 0;
                return 1;
        }

        return 0;
    }

    // Pickup
    public void Add(ItemSO item, int count = 1, int slotIndex = -1, bool isPickup = false)
    {
        // The count argument is ignored for guns and valuables, and isPickup is not read.
        switch (item.type)
        {
            case ItemType.Gun: Add((GunSO)item, slotIndex); break;
            case ItemType.Bullet: Add((BulletSO)item, count); break;
            case ItemType.Medicine: Add((MedicineSO)item, count, slotIndex); break;
            case ItemType.Valuables: Add((ValuableSO)item, slotIndex); break;
        }
    }

    private void Add(GunSO gunSO, int slotIndex = -1)
    {
        BulletSO bulletSO = gunSO.bulletSO;
        // If we already have this gun
        if (gunClipBulletCountDictionary.ContainsKey(gunSO))
        {
            // For a gun already owned, the bullet total is topped up to maxCountInGun: with a max
            // of 60 and 45 held, 15 are added.
            int count = GetCount(bulletSO);
            int refillBullet = bulletSO.maxCountInGun - count;
            Add(gunSO.bulletSO, refillBullet);
        }
        else
        {
            // A new gun starts with a full clip: with maxCountInClip 10 and maxCountInGun 60, the
            // clip holds 10 and 60 rounds are added on top of any bullets of that type already
            // held.
            gunClipBulletCountDictionary[gunSO] = bulletSO.maxCountInClip;
            Add(gunSO.bulletSO, bulletSO.maxCountInGun);
        }

        // The default -1, or any index past the array, leaves the slots unchanged while the counts
        // are still recorded.
        if (slotIndex != -1 && slotIndex < gunSlots.Length)
        {
            gunSlots[slotIndex] = gunSO;
        }
    }

    private void Add(MedicineSO medicine, int count = 1, int slotIndex = -1)
    {
        if (medicineCountDictionary.ContainsKey(medicine))
        {
            // An existing stack is capped at maxCount: holding 3 and adding 2 with a max of 4
            // gives 4. A first pickup stores the count as given.
            var newCount = Mathf.Min(medicineCountDictionary[medicine] + count, medicine.maxCount);
            medicineCountDictionary[medicine] = newCount;
        }
        else
        {
            medicineCountDictionary[medicine] = count;
        }
        ui.UpdateWeaponPanel(null, medicine);

        if (slotIndex != -1 && slotIndex < medicineSlots.Length)
        {
            medicineSlots[slotIndex] = medicine;
        }
    }

    private void Add(BulletSO bullet, int count = 1, int slotIndex = -1)
    {
        if (bulletCountDictionary.ContainsKey(bullet))
        {
            bulletCountDictionary[bullet] += count;
        }
        else
        {
            bulletCountDictionary[bullet] = count;
        }
    }

    private void Add(ValuableSO valuable, int slotIndex = -1)
    {
        // Each valuable is held at most once, so a repeat pickup adds nothing.
        if (!valuablesList.Contains(valuable))
            valuablesList.Add(valuable);
    }

    public void CostBullet(GunSO gunSO, int count = 1)
    {
        // The dictionary indexers throw KeyNotFoundException if the gun or its bullet type is not
        // held.
        gunClipBulletCountDictionary[gunSO] -= count;
        bulletCountDictionary[gunSO.bulletSO] -= count;
        // The bullet entry is removed at zero so that CanReload returns false and GetCount returns
        // 0.
        if (bulletCountDictionary[gunSO.bulletSO] <= 0)
            bulletCountDictionary.Remove(gunSO.bulletSO);
    }

    public bool CanReload(GunSO gun)
    {
        BulletSO bulletSO = gun.bulletSO;
        if (!bulletCountDictionary.ContainsKey(bulletSO)) return false;
        var currentClipBullet = GetCount(gun);
        var bulletCount = bulletCountDictionary[bulletSO];
        // The total includes the clip, so equality means no spare rounds: a clip of 4 with a total
        // of 4 cannot reload.
        if (currentClipBullet == bulletCount) return false;
        if (currentClipBullet == bulletSO.maxCountInClip) return false;
        return true;
    }

    public void DoReload(GunSO gun)
    {
        var bulletSO = gun.bulletSO;
        var totalBullet = bulletCountDictionary[bulletSO];
        // The clip becomes min(total, clip size): a total of 7 with a clip size of 10 gives 7, and
        // a total of 60 gives 10. The total is not reduced, since it already counts loaded rounds.
        var newCount = Mathf.Min(totalBullet, bulletSO.maxCountInClip);
        gunClipBulletCountDictionary[gun] = newCount;
    }

    public void CostMedicine(MedicineSO medicine)
    {
        // Throws if the medicine is not held. The entry is dropped at zero so GetCount reports 0.
        medicineCountDictionary[medicine]--;
        if (medicineCountDictionary[medicine] <= 0)
        {
            medicineCountDictionary.Remove(medicine);
        }
    }

    public bool Has(ValuableSO valuable)
    {
        return valuablesList.Contains(valuable);
    }

    // Saves
    public void LoadSave(PlayerSave save)
    {
        foreach (var info in save.inventoryItemInfos)
        {
            var targetItemSO = Saves.Instance.GetItemSO(info.uniqueType);
            // Dispatches on the asset's own type rather than the stored itemType, overwrites
            // existing counts, and fills no slots.
            switch (targetItemSO.type)
            {
                case ItemType.Gun: gunClipBulletCountDictionary[targetItemSO as GunSO] = info.count; break;
                case ItemType.Bullet: bulletCountDictionary[targetItemSO as BulletSO] = info.count; break;
                case ItemType.Medicine: medicineCountDictionary[targetItemSO as MedicineSO] = info.count; break;
                case ItemType.Valuables: valuablesList.Add(targetItemSO as ValuableSO); break;
            }
        }
    }

    public void Save(ref PlayerSave save)
    {
        // Clearing first keeps repeated saves from stacking duplicate records.
        save.inventoryItemInfos.Clear();
        if (gunClipBulletCountDictionary.Count != 0)
        {
            foreach (var gunSO in gunClipBulletCountDictionary.Keys)
            {
                save.inventoryItemInfos.Add(new InventoryItemInfo()
                {
                    itemType = ItemType.Gun,
                    uniqueType = gunSO.uniqueType,
                    count = gunClipBulletCountDictionary[gunSO]
                });
            }
        }

        if (bulletCountDictionary.Count != 0)
        {
            foreach (var bulletSO in bulletCountDictionary.Keys)
            {
                save.inventoryItemInfos.Add(new InventoryItemInfo()
                {
                    itemType = ItemType.Bullet,
                    uniqueType = bulletSO.uniqueType,
                    count = bulletCountDictionary[bulletSO]
                });
            }
        }

        if (medicineCountDictionary.Count != 0)
        {
            foreach (var medicineSO in medicineCountDictionary.Keys)
            {
                save.inventoryItemInfos.Add(new InventoryItemInfo()
                {
                    itemType = ItemType.Medicine,
                    uniqueType = medicineSO.uniqueType,
                    count = medicineCountDictionary[medicineSO]
                });
            }
        }

        if (valuablesList.Count != 0)
        {
            print("save valuables");
            foreach (var valuableSO in valuablesList)
            {
                save.inventoryItemInfos.Add(new InventoryItemInfo()
                {
                    itemType = ItemType.Valuables,
                    uniqueType = valuableSO.uniqueType,
                    count = 1
                });
            }
        }

        // Stores the selected items' enum values as slot indexes, which matches how Load places
        // items into slots. Both selections must be non-null here.
        save.gunSlotIndex = (int)playerInteractive.selectedGun.weaponLevel;
        save.medicineSlotIndex = (int)playerInteractive.selectedMedicine.medicineType;

        print("save inventory and count is : " + save.inventoryItemInfos.Count);
    }

    public void Load(Saves saves, PlayerSave playerSave)
    {
        // An empty save returns early, leaving the current inventory untouched.
        if (playerSave.inventoryItemInfos.Count == 0)
            return;
        foreach (var inventoryItemInfo in playerSave.inventoryItemInfos)
        {
            var targetItemSO = saves.GetItemSO(inventoryItemInfo.uniqueType);
            // Unlike LoadSave, this switches on the itemType stored in the record and also
            // restores the slots.
            switch (inventoryItemInfo.itemType)
            {
                case ItemType.Gun:
                    var gun = targetItemSO as GunSO;
                    gunClipBulletCountDictionary[gun] = inventoryItemInfo.count;
                    gunSlots[(int)gun.weaponLevel] = gun;
                    break;
                case ItemType.Bullet:
                    bulletCountDictionary[targetItemSO as BulletSO] = inventoryItemInfo.count;
                    break;
                case ItemType.Medicine:
                    var medicine = targetItemSO as MedicineSO;
                    medicineCountDictionary[medicine] = inventoryItemInfo.count;
                    medicineSlots[(int)medicine.medicineType] = medicine;
                    break;
                // Valuables are appended without the duplicate check used by Add.
                case ItemType.Valuables: valuablesList.Add(targetItemSO as ValuableSO); break;
            }
        }
    }

    public void RefillBullet()
    {
        for (int i = 0; i < gunSlots.Length; i++)
        {
            var gun = gunSlots[i];
            if (gun == null) continue;
            var bullet = gun.bulletSO;
            int max = bullet.maxCountInGun;
            int current = bulletCountDictionary.ContainsKey(bullet) ? bulletCountDictionary[bullet] : 0;
            // With a max of 60 and 20 held, 40 are added. A total already at or above the max is
            // left alone.
            int refillCount = max - current;

            if (refillCount > 0)
            {
                Add(bullet, refillCount);
            }
        }

        // The panel is refreshed once after all slots, using the currently selected gun and
        // medicine.
        ui.UpdateWeaponPanel(playerInteractive.selectedGun, playerInteractive.selectedMedicine);
        ui.messageDisplay.StartDisplay("Refill Bullets");
    }
}
