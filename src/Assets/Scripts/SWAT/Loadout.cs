using UnityEngine;

/// <summary>
/// Class for storing a single player's gear loadout
/// </summary>
public class Loadout
{
    /// <summary>
    /// Copy carries this value over, but Save and Load never write or read it, so it does not
    /// survive a save string.
    /// </summary>
    public int metroGunID;

    public string gunId;
    public string stockId;
    public string triggerId;
    public string magazineId;
    public string opticsId;
    public string barrelId;
    public string railSystemId;
    public string upperRailId;
    public string sideRailId;
    public string gripId;
    public string muzzleId;
    public string invSlot0;
    public string invSlot1;

    public string uniform;
    public string vest;
    public string helmet;

    /// <summary>
    /// Initializes an empty loadout with no items set
    /// </summary>
    public Loadout() { }

    /// <summary>
    /// Set the default loadout
    /// </summary>
    /// <param name="defaultLoadout"></param>
    public Loadout(bool defaultLoadout)
    {
        // With false, every field stays null, as with the parameterless constructor, not the empty
        // string the swap methods treat as an empty slot.
        if (defaultLoadout == true)
        {
            this.gunId = "gunM4";
            this.triggerId = "triggerMILSPEC";
            this.stockId = "stockLE6";
            this.magazineId = "magazineUSGI30";
            this.opticsId = "opticsCarryHandle";
            this.barrelId = "barrel145";
            this.muzzleId = "muzzleA2Birdcage";
            this.railSystemId = "railSystemM4Grips";
            // An empty string marks an empty slot: the swap methods and RestoreEquippedItemsToPool
            // skip empty ids when adjusting equipped counts.
            this.upperRailId = string.Empty;
            this.sideRailId = string.Empty;
            this.gripId = string.Empty;
            // The inventory slots use "none" rather than an empty string, so the empty-slot checks
            // elsewhere do not treat them as empty.
            this.invSlot0 = "none";
            this.invSlot1 = "none";
            this.uniform = string.Empty;
            this.vest = string.Empty;
            this.helmet = string.Empty;
        }
    }

    /// <summary>
    /// Loads loadout from save game string
    /// </summary>
    /// <param name="loadoutFromString"></param>
    public Loadout(string loadoutFromString)
    {
        // An empty string returns early in Load, leaving every field null.
        this.Load(loadoutFromString);
    }

    /// <summary>
    /// Creates a new loadout with the given gun id and inventory slots
    /// </summary>
    /// <param name="_gunId"></param>
    /// <param name="_invSlot0"></param>
    /// <param name="_invSlot1"></param>
    public Loadout(string _gunId, string _invSlot0, string _invSlot1)
    {
        // All other part ids stay null.
        gunId = _gunId;
        invSlot0 = _invSlot0;
        invSlot1 = _invSlot1;
    }

    /// <summary>
    /// Returns a completely separate copy of the Loadout object
    /// </summary>
    /// <returns></returns>
    public Loadout Copy()
    {
        // Strings are immutable, so copying each field gives a loadout that can be changed without
        // touching this one.
        Loadout ret = new Loadout();
        ret.metroGunID = metroGunID;
        ret.gunId = this.gunId;
        ret.stockId = this.stockId;
        ret.triggerId = this.triggerId;
        ret.magazineId = this.magazineId;
        ret.opticsId = this.opticsId;
        ret.barrelId = this.barrelId;
        ret.railSystemId = this.railSystemId;
        ret.upperRailId = this.upperRailId;
        ret.sideRailId = this.sideRailId;
        ret.gripId = this.gripId;
        ret.muzzleId = this.muzzleId;
        ret.invSlot0 = this.invSlot0;
        ret.invSlot1 = this.invSlot1;

        ret.uniform = this.uniform;
        ret.vest = this.vest;
        ret.helmet = this.helmet;

        return ret;
    }

    /// <summary>
    /// Loads loadout from save game string
    /// </summary>
    /// <param name="s"></param>
    public void Load(string s)
    {
        // This is a patch function in case a brand new soldier ends up with an empty loadout
        if (s.Length == 0) { return; }

        // Expects exactly the 13 '*'-separated fields Save writes, in the same order, with side
        // rail before upper rail. Fewer than 13 parts throws IndexOutOfRangeException, extra parts
        // are ignored, and an id containing '*' shifts every later field. Uniform, vest, helmet
        // and metroGunID are not read and keep their current values.
        string[] SplitLoadout = s.Split(new char[] { '*' });
        gunId = SplitLoadout[0];
        stockId = SplitLoadout[1];
        triggerId = SplitLoadout[2];
        magazineId = SplitLoadout[3];
        opticsId = SplitLoadout[4];
        barrelId = SplitLoadout[5];
        railSystemId = SplitLoadout[6];
        sideRailId = SplitLoadout[7];
        upperRailId = SplitLoadout[8];
        gripId = SplitLoadout[9];
        muzzleId = SplitLoadout[10];
        invSlot0 = SplitLoadout[11];
        invSlot1 = SplitLoadout[12];
    }

    /// <summary>
    /// Saves loadout into save game string
    /// </summary>
    /// <returns></returns>
    public string Save()
    {
        // The order must stay in step with Load. Null fields concatenate as empty text, so a fresh
        // Loadout() saves as twelve '*' and loads back with empty strings instead of nulls.
        // Uniform, vest, helmet and metroGunID are not written.
        string LoadoutString = gunId + "*" +
                                stockId + "*" +
                                triggerId + "*" +
                                magazineId + "*" +
                                opticsId + "*" +
                                barrelId + "*" +
                                railSystemId + "*" +
                                sideRailId + "*" +
                                upperRailId + "*" +
                                gripId + "*" +
                                muzzleId + "*" +
                                invSlot0 + "*" +
                                invSlot1;
        return LoadoutString;
    }

    /// <summary>
    /// Restores all character items to their Inventory parts
    /// </summary>
    public void RestoreEquippedItemsToPool()
    {
        // Undoes one equipped count per filled slot, skipping null or empty ids and items marked
        // isStock. Each call decrements again, so it must run once per release of a loadout.
        if (!string.IsNullOrEmpty(gunId) && !Inventory.equipmentStatus[gunId].isStock) Inventory.equipmentStatus[gunId].equipped--;
        if (!string.IsNullOrEmpty(stockId) && !Inventory.equipmentStatus[stockId].isStock) Inventory.equipmentStatus[stockId].equipped--;
        if (!string.IsNullOrEmpty(triggerId) && !Inventory.equipmentStatus[triggerId].isStock) Inventory.equipmentStatus[triggerId].equipped--;
        if (!string.IsNullOrEmpty(magazineId) && !Inventory.equipmentStatus[magazineId].isStock) Inventory.equipmentStatus[magazineId].equipped--;
        if (!string.IsNullOrEmpty(opticsId) && !Inventory.equipmentStatus[opticsId].isStock) Inventory.equipmentStatus[opticsId].equipped--;
        if (!string.IsNullOrEmpty(barrelId) && !Inventory.equipmentStatus[barrelId].isStock) Inventory.equipmentStatus[barrelId].equipped--;
        if (!string.IsNullOrEmpty(railSystemId) && !Inventory.equipmentStatus[railSystemId].isStock) Inventory.equipmentStatus[railSystemId].equipped--;
        if (!string.IsNullOrEmpty(sideRailId) && !Inventory.equipmentStatus[sideRailId].isStock) Inventory.equipmentStatus[sideRailId].equipped--;
        if (!string.IsNullOrEmpty(upperRailId) && !Inventory.equipmentStatus[upperRailId].isStock) Inventory.equipmentStatus[upperRailId].equipped--;
        if (!string.IsNullOrEmpty(gripId) && !Inventory.equipmentStatus[gripId].isStock) Inventory.equipmentStatus[gripId].equipped--;
        if (!string.IsNullOrEmpty(muzzleId) && !Inventory.equipmentStatus[muzzleId].isStock) Inventory.equipmentStatus[muzzleId].equipped--;
        if (!string.IsNullOrEmpty(invSlot0) && !Inventory.equipmentStatus[invSlot0].isStock) Inventory.equipmentStatus[invSlot0].equipped--;
        if (!string.IsNullOrEmpty(invSlot1) && !Inventory.equipmentStatus[invSlot1].isStock) Inventory.equipmentStatus[invSlot1].equipped--;  
    }  

    /// <summary>
    /// Return the Gun object that is currently in the loadout
    /// </summary>
    /// <returns></returns>
    public EquipmentPiece getGun()
    {
        // Logs on every call.
        ScDebug.Log("gunID: " + gunId);
        return Inventory.allEquipment[gunId];
    }

    /// <summary>
    /// Swaps the Gun for the gun provided
    /// </summary>
    /// <param name="_gunID"></param>
    /// <returns></returns>
    public bool swapGun(string _gunID)
    {
        // If the gun is the same, do not update
        if (gunId == _gunID || _gunID == string.Empty)
        {
            // An empty id is refused as well, so this method can never clear the gun slot, unlike
            // the other part swaps.
            return false;
        }

        // If the current gun is not none, find and update it's equipped stats in 
        // Inventory
        if (gunId != string.Empty)
        {
            // The old gun is released before the new one is counted. Because the ids differ, each
            // piece moves by exactly one.
            Inventory.equipmentStatus[gunId].equipped--;
        }

        // Update the provided gun's equipment stats
        Inventory.equipmentStatus[_gunID].equipped++;

        // Update the loadout's gun
        gunId = _gunID;
        // True tells the caller that equipped counts changed.
        return true;
    }

    /// <summary>
    /// Return the Gun Stock object that is currently in the loadout
    /// </summary>
    /// <returns></returns>
    public EquipmentPiece getStock()
    {
        return Inventory.allEquipment[stockId];
    }

    /// <summary>
    /// Swaps the Gun Stock for the one provided
    /// </summary>
    /// <param name="_stockID"></param>
    /// <returns></returns>
    public bool swapStock(string _stockID)
    {
        // If the stock are the same, do not swap
        if (stockId == _stockID)
        {
            // Returns before touching any count, so swapping in the part already fitted leaves
            // counts unchanged.
            return false;
        }

        // If there is a current stock, update its equipment stats
        if (stockId != string.Empty)
        {
            Inventory.equipmentStatus[stockId].equipped--;
        }

        // IF there is a stock provided, update its equipment stats
        if (_stockID != string.Empty)
        {
            // Passing string.Empty clears the slot. Only non-empty ids are counted, so clearing
            // just releases the old part.
            Inventory.equipmentStatus[_stockID].equipped++;
        }

        // Set the Loadout's stock
        stockId = _stockID;
        return true;
    }

    /// <summary>
    /// Return the Gun Trigger object that is currently in the loadout
    /// </summary>
    /// <returns></returns>
    public EquipmentPiece getTrigger()
    {
        return Inventory.allEquipment[triggerId];
    }

    /// <summary>
    /// Swaps the Gun Trigger for the on provided
    /// </summary>
    /// <param name="_triggerID"></param>
    /// <returns></returns>
    public bool swapTrigger(string _triggerID)
    {
        // If the triggers are the same, do not swap
        if (triggerId == _triggerID)
        {
            // Same counting rule as swapStock: unchanged ids return false, and an empty id clears
            // the slot.
            return false;
        }

        // If there is a current trigger, update its equipment stats
        if (triggerId != string.Empty)
        {
            Inventory.equipmentStatus[triggerId].equipped--;
        }

        // If there is a trigger provided, update its equipment stats
        if (_triggerID != string.Empty)
        {
            Inventory.equipmentStatus[_triggerID].equipped++;
        }

        // Set the Loadout's trigger
        triggerId = _triggerID;
        return true;
    }

    /// <summary>
    /// Return the Gun Magazine object that is currently in the loadout
    /// </summary>
    /// <returns></returns>
    public EquipmentPiece getMagazine()
    {
        return Inventory.allEquipment[magazineId];
    }

    /// <summary>
    /// Swaps the Magazine for the one provided
    /// </summary>
    /// <param name="_magazineID"></param>
    /// <returns></returns>
    public bool swapMagazine(string _magazineID)
    {
        // If the magazines are the same, do not swap
        if (magazineId == _magazineID)
        {
            // Same counting rule as swapStock.
            return false;
        }

        // If there is a current magazine, update its equipment stats
        if (magazineId != string.Empty)
        {
            Inventory.equipmentStatus[magazineId].equipped--;
        }

        // If there is a magazine provided, update its equipment stats
        if (_magazineID != string.Empty)
        {
            Inventory.equipmentStatus[_magazineID].equipped++;
        }

        // Set the Loadout's magazine
        magazineId = _magazineID;
        return true;
    }

    /// <summary>
    /// Return the Gun Optics object that is currently in the loadout
    /// </summary>
    /// <returns></returns>
    public EquipmentPiece getOptics()
    {
        return Inventory.allEquipment[opticsId];
    }

    /// <summary>
    /// Swaps the Gun Optics for the one provided
    /// </summary>
    /// <param name="_opticsID"></param>
    /// <returns></returns>
    public bool swapOptics(string _opticsID)
    {
        // If the opticss are the same, do not swap
        if (opticsId == _opticsID)
        {
            // Same counting rule as swapStock.
            return false;
        }

        // If there is a current optics, update its equipment stats
        if (opticsId != string.Empty)
        {
            Inventory.equipmentStatus[opticsId].equipped--;
        }

        // If there is a optics provided, update its equipment stats
        if (_opticsID != string.Empty)
        {
            Inventory.equipmentStatus[_opticsID].equipped++;
        }

        // Set the Loadout's optics
        opticsId = _opticsID;
        return true;
    }

    /// <summary>
    /// Return the Gun Barrel object that is currently in the loadout
    /// </summary>
    /// <returns></returns>
    public EquipmentPiece getBarrel()
    {
        return Inventory.allEquipment[barrelId];
    }

    /// <summary>
    /// Swaps the Gun Barrel for the one provided
    /// </summary>
    /// <param name="_barrelID"></param>
    /// <returns></returns>
    public bool swapBarrel(string _barrelID)
    {
        // If the barrels are the same, do not swap
        if (barrelId == _barrelID)
        {
            // Same counting rule as swapStock.
            return false;
        }

        // If there is a current barrel, update its equipment stats
        if (barrelId != string.Empty)
        {
            Inventory.equipmentStatus[barrelId].equipped--;
        }

        // If there is a barrel provided, update its equipment stats
        if (_barrelID != string.Empty)
        {
            Inventory.equipmentStatus[_barrelID].equipped++;
        }

        // Set the Loadout's barrel
        barrelId = _barrelID;
        return true;
    }

    /// <summary>
    /// Return the Gun Rail System object that is currently in the loadout
    /// </summary>
    /// <returns></returns>
    public EquipmentPiece getRailSystem()
    {
        return Inventory.allEquipment[railSystemId];
    }

    /// <summary>
    /// Swaps the Gun Rail System for the one provided
    /// </summary>
    /// <param name="_railSystemID"></param>
    /// <returns></returns>
    public bool swapRailSystem(string _railSystemID)
    {
        // If the rail systems are the same, do not swap
        if (railSystemId == _railSystemID)
        {
            // Same counting rule as swapStock.
            return false;
        }

        // If there is a current rail system, update its equipment stats
        if (railSystemId != string.Empty)
        {
            Inventory.equipmentStatus[railSystemId].equipped--;
        }

        // If there is a rail system provided, update its equipment stats
        if (_railSystemID != string.Empty)
        {
            Inventory.equipmentStatus[_railSystemID].equipped++;
        }

        // Set the Loadout's rail system
        railSystemId = _railSystemID;
        return true;

    }

    /// <summary>
    /// Return the Gun Upper Rail object that is currently in the loadout
    /// </summary>
    /// <returns></returns>
    public EquipmentPiece getUpperRail()
    {
        return Inventory.allEquipment[upperRailId];
    }

    /// <summary>
    /// Swaps the Gun Upper Rail for the one provided
    /// </summary>
    /// <param name="_upperRailID"></param>
    /// <returns></returns>
    public bool swapUpperRail(string _upperRailID)
    {
        // If the upper rails are the same, do not swap
        if (upperRailId == _upperRailID)
        {
            // Same counting rule as swapStock.
            return false;
        }

        // If there is a current upper rail, update its equipment stats
        if (upperRailId != string.Empty)
        {
            Inventory.equipmentStatus[upperRailId].equipped--;
        }

        // If there is a upper rail provided, update its equipment stats
        if (_upperRailID != string.Empty)
        {
            Inventory.equipmentStatus[_upperRailID].equipped++;
        }

        // Set the Loadout's upper rail
        upperRailId = _upperRailID;
        return true;
    }

    /// <summary>
    /// Return the Gun Side Rail object that is currently in the loadout
    /// </summary>
    /// <returns></returns>
    public EquipmentPiece getSideRail()
    {
        return Inventory.allEquipment[sideRailId];
    }

    /// <summary>
    /// Swaps the Gun Side Rail for the one provided
    /// </summary>
    /// <param name="_sideRailID"></param>
    /// <returns></returns>
    public bool swapSideRail(string _sideRailID)
    {
        // If the side rails are the same, do not swap
        if (sideRailId == _sideRailID)
        {
            // Same counting rule as swapStock.
            return false;
        }

        // If there is a current side rail, update its equipment stats
        if (sideRailId != string.Empty)
        {
            Inventory.equipmentStatus[sideRailId].equipped--;
        }

        // If there is a side rail provided, update its equipment stats
        if (_sideRailID != string.Empty)
        {
            Inventory.equipmentStatus[_sideRailID].equipped++;
        }

        // Set the Loadout's side rail
        sideRailId = _sideRailID;
        return true;
    }

    /// <summary>
    /// Return the Gun Grip object that is currently in the loadout
    /// </summary>
    /// <returns></returns>
    public EquipmentPiece getGrip()
    {
        return Inventory.allEquipment[gripId];
    }

    /// <summary>
    /// Swaps the Gun Grip for the one provided
    /// </summary>
    /// <param name="_gripID"></param>
    /// <returns></returns>
    public bool swapGrip(string _gripID)
    {
        // If the grips are the same, do not swap
        if (gripId == _gripID)
        {
            // Same counting rule as swapStock.
            return false;
        }

        // If there is a current grip, update its equipment stats
        if (gripId != string.Empty)
        {
            Inventory.equipmentStatus[gripId].equipped--;
        }

        // If there is a grip provided, update its equipment stats
        if (_gripID != string.Empty)
        {
            Inventory.equipmentStatus[_gripID].equipped++;
        }

        // Set the Loadout's grip
        gripId = _gripID;
        return true;
    }

    /// <summary>
    /// Return the Gun Muzzle object that is currently in the loadout
    /// </summary>
    /// <returns></returns>
    public EquipmentPiece getMuzzle()
    {
        return Inventory.allEquipment[muzzleId];
    }

    /// <summary>
    /// Swaps the Gun Muzzle for the one provided
    /// </summary>
    /// <param name="_muzzleID"></param>
    /// <returns></returns>
    public bool swapMuzzle(string _muzzleID)
    {
        // If the muzzles are the same, do not swap
        if (muzzleId == _muzzleID)
        {
            // Same counting rule as swapStock.
            return false;
        }

        // If there is a current muzzle, update its equipment stats
        if (muzzleId != string.Empty)
        {
            Inventory.equipmentStatus[muzzleId].equipped--;
        }

        // If there is a muzzle provided, update its equipment stats
        if (_muzzleID != string.Empty)
        {
            Inventory.equipmentStatus[_muzzleID].equipped++;
        }

        // Set the Loadout's muzzle
        muzzleId = _muzzleID;
        return true;
    }

    /// <summary>
    /// Looks up whatever string is stored, including "none" from the default loadout.
    /// </summary>
    public EquipmentPiece getInvSlot0()
    {
        return Inventory.allEquipment[invSlot0];
    }

    public bool swapInvSlot0(string _invSlot0)
    {
        // Unlike the part swaps, this changes no equipped count and returns true even when the id
        // is unchanged.
        invSlot0 = _invSlot0;
        return true;
    }

    public EquipmentPiece getInvSlot1()
    {
        return Inventory.allEquipment[invSlot1];
    }

    public bool swapInvSlot1(string _invSlot1)
    {
        // Changes no equipped count and always returns true.
        invSlot1 = _invSlot1;
        return true;
    }
}
