/*
 * Holds five gangster card slots. Slot 0 is the leader, slots 1 to 3 hold the rest of the player's
 * crew, and slot 4 is the partner slot; an empty slot is null. The total power is cached in _power
 * and recomputed through OnPowerChanged after each change made by the indexer, ExchangeItems,
 * ClearItem or Load. Save and Load keep only the first four slots as card ids resolved through an
 * Inventory, and Load puts a default card in the leader slot when it is empty. LoadForCombat fills
 * all five slots with new cards built from database ids instead of inventory items.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class GangsterDeck : IEnumerable
{
    /// <summary>
    /// Total slot count, partner slot included.
    /// </summary>
    public  const   int                 DECK_SIZE                   = 5;
    /// <summary>
    /// Number of slots written by Save and read by Load; the partner slot is not stored.
    /// </summary>
    public  const   int                 PLAYER_DECK_SIZE            = 4;
    /// <summary>
    /// Index of the partner slot, which GetDeckPowerWithoutFriend and GetDeckCost skip.
    /// </summary>
    public  const   int                 PARTNER_SLOT                = 4;

    // Constants.
    private const   string              SAVE_PROPERTY               = "Items";

    // Deck items.
    private         CardGangster[]      _items;

    // Deck power.
    private         int                 _power;
    /// <summary>
    /// Cached sum of card power; it stays correct only when slots change through members that call
    /// OnPowerChanged or set _power.
    /// </summary>
    public          int                 power                       { get { return _power; } }

    public GangsterDeck()
    {
        // Allocates an empty five-slot array so the indexer and enumeration work before any Load.
        Reset();
    }
    
    ///////////////////////////////////////////////////////////
    //
    // IEnumerable implementation
    //
    ///////////////////////////////////////////////////////////

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    public IEnumerator GetEnumerator()
    {
        // Yields all five slots, nulls included, so callers must skip empty slots.
        return _items.GetEnumerator();
    }

    ///////////////////////////////////////////////////////////
    //
    // Public methods
    //
    ///////////////////////////////////////////////////////////

    public int Length()
    {
        // Always DECK_SIZE (5), empty slots included, unlike Count.
        return _items.Length;
    }

    public int Count()
    {
        // Counts only filled slots, giving the same result as GetGangsterCount.
        int count = 0;

        foreach ( CardGangster gangster in _items )
        {
            if ( gangster != null )
            {
                count++;
            }
        }
    
        return count;
    }

    public void       Reset()
    {
        _items = new CardGangster[DECK_SIZE];
    }
    
    public Card this[int index] 
    {
        get
        {
            return _items[index];
        }
        set
        {
            // A value that is not a CardGangster is stored as null.
            CardGangster gangster = value as CardGangster;
            _items[index] = gangster;

            // Placing a card marked NEW clears that mark.
            if ( gangster != null &&
                 gangster.attribute == CardGangster.ATTRIBUTE.NEW )
            {
                gangster.SetAttribute( CardGangster.ATTRIBUTE.NONE );
            }

            // Every assignment recomputes power, so SetItem, RemoveItem, RemoveCrewItems,
            // RemoveAllItems and CleanUp all keep _power current.
            OnPowerChanged();
        }
    }

    public void Save( SaveObject saveObject )
    {
        SaveArray saveArray = new SaveArray();
        
        // Only slots 0 to 3 are written, so the partner slot is never saved.
        for ( int index = 0; index < PLAYER_DECK_SIZE; ++index )
        {
            CardGangster card = _items[index];
            if ( card == null )
            {
                // An empty string keeps the slot's position in the array; Load reads it back as
                // null.
                saveArray.Add( string.Empty );
            }
            else
            {
                saveArray.Add( card.id );
            }
        }

        saveObject[SAVE_PROPERTY] = saveArray;
    }

    public void Load( SaveObject saveObject, Inventory< CardGangster > inventory )
    {
        // Reset first so any slot missing from the save, and the partner slot, ends up empty.
        Reset();

        // A null save object or a missing array skips the loop, which leaves only the leader
        // fallback below.
        SaveArray saveArray = saveObject == null ? null : saveObject[SAVE_PROPERTY] as SaveArray;
        for ( int index = 0; saveArray != null && index < saveArray.Count && index < PLAYER_DECK_SIZE; ++index )
        {
            string id = (string)saveArray[index];
            // The inventory indexer returns null for an unknown id, so an id with no matching card
            // leaves its slot empty.
            _items[index] = string.IsNullOrEmpty( id ) ? null : inventory[id];
        }

        // Ensures a leader exists after loading, unless no default card can be created.
        if ( _items[0] == null )
        {
            _items[0] = GetFirstUnusedGangsterOrCreateNew( inventory );
        }

        OnPowerChanged();
    }

    private CardGangster GetFirstUnusedGangsterOrCreateNew( Inventory< CardGangster > inventory )
    {
        // When no default data is available, gangster stays null and slot 0 remains empty.
        DataGangster    defaultGangster = CardGangster.CreateDefaultCard();
        CardGangster    gangster        = null;

        if ( defaultGangster != null )
        {
            // AddItem may return an existing inventory entry with its amount raised; either way
            // that card's level is set to 1 and its xp to 0.
            gangster        = inventory.AddItem( defaultGangster );
            gangster.level  = 1;
            gangster.xp     = 0.0f;
        }

        return gangster;
    }

    public void LoadForCombat( string[] ids, int[] levels, int role, string[] scripts )
    {
        // Covers all five slots, including the partner slot.
        for ( int index = 0; index < DECK_SIZE; ++index )
        {
            // Cleared first, so slots past ids.Length and ids missing from the database end up
            // empty.
            _items[index] = null;

            if ( index < ids.Length )
            {
                if ( GameManager.instance.database[ids[index]] != null )
                {
                    CardGangster gangster = new CardGangster();
                    gangster.Init( (DataGangster)GameManager.instance.database[ids[index]], ids[index] );
                    // Missing levels default to 1; for example, three ids with two levels give the
                    // third card level 1.
                    gangster.level       = levels != null && index < levels.Length ? levels[index] : 1;
                    gangster.roleIndex   = role;
                    gangster.script      = scripts != null && index < scripts.Length ? scripts[index] : null;

                    // Goes through the indexer so the NEW mark is cleared and power is updated.
                    this[index] = gangster;
                }
            }
        }

        // Also recomputed at the end, because the direct clears above do not update _power when no
        // card gets set.
        _power = GetDeckPower();
    }

    ///////////////////////////////////////////////////////////
    //
    // Public and protected methods
    //
    ///////////////////////////////////////////////////////////

    public void       SetItem( CardGangster item, int slotNumber )
    {
        this[slotNumber] = item;
    }

    public bool      ExchangeItems( int slotNumber1, int slotNumber2 )
    {
        // The leader slot cannot be swapped with an empty slot; ExchangeItems(0, 2) with slot 2
        // empty returns false and changes nothing.
        if ( (slotNumber1 == 0 && _items[slotNumber2] == null) ||
             (slotNumber2 == 0 && _items[slotNumber1] == null) )
        {
            return false;
        }
        
        CardGangster gangster      = _items[slotNumber1];
        _items[slotNumber1]        = _items[slotNumber2];
        _items[slotNumber2]        = gangster;

        OnPowerChanged();

        return true;
    }

    /// <summary>
    /// Gets the leader.
    /// </summary>
    /// <returns>Leader card (can return null)</returns>
    public CardGangster GetLeader()
    {
        return _items[0];
    }
    
    public void        ClearItem( int slotNumber )   
    {
        // Unlike ExchangeItems, this can empty slot 0.
        _items[slotNumber] = null; 
        OnPowerChanged();
    }
    
    public void RemoveItem( CardGangster card )
    {
        int index = 0;
        // Matches by reference, and clears every slot that holds that same object.
        foreach ( CardGangster item in _items )
        {
            if ( item == card )
            {
                SetItem( null, index );
            }

            ++index;
        }
    }

    public void RemoveCrewItems()
    {
        // Starts at 1, so the leader in slot 0 is kept.
        for ( int index = 1; index < _items.Length; ++index )
        {
            SetItem( null, index );
        }
    }

    public void RemoveAllItems()
    {
        for ( int index = 0; index < _items.Length; ++index )
        {
            SetItem( null, index );
        }
    }

    public List< CardGangster > GetList()
    {
        List< CardGangster > list = new List< CardGangster >();
        foreach ( CardGangster gangster in _items )
        {
            if ( gangster != null )
            {
                list.Add( gangster );
            }
        }

        return list;
    }

    public int GetGangsterCount()
    {
        int res = 0;
        foreach ( CardGangster gangster in _items )
        {
            if ( gangster != null )
            {
                res       += 1;
            }
        }

        return res;
    }

    public List< CardGangster > GetShuffledList()
    {
        List< CardGangster > tmp     = GetList();
        List< CardGangster > result  = new List< CardGangster >();
        
        while ( tmp.Count > 0 )
        {
            // The int overload of Range excludes the upper bound, so it picks 0..Count-1; removing
            // the pick means each card appears exactly once.
            int randomIndex = UnityEngine.Random.Range( 0, tmp.Count );

            result.Add( tmp[randomIndex] );
            tmp.RemoveAt( randomIndex );
        }

        return result;
    }

    public int FindGangsterIndex( CardGangster card )
    {
        int index = 0;
        foreach ( CardGangster gangster in _items )
        {
            // Matches by card id rather than by reference and returns the first matching slot;
            // card must not be null.
            if ( gangster != null && gangster.id == card.id )
            {
                return index;
            }
            ++index;
        }
        return -1;
    }

    public int GetDeckPower()
    {
        int res = 0;

        foreach ( CardGangster gangster in _items )
        {
            if ( gangster != null )
            {
                res       += gangster.power;
            }
        }

        return res;
    }

    public int GetDeckPowerWithoutFriend()
    {
        int res   = 0;
        int count = 0;

        foreach ( CardGangster gangster in _items )
        {
            // count is the slot index, so slot 4 (the partner) is left out of the sum.
            if ( gangster != null && count != PARTNER_SLOT )
            {
                res       += gangster.power;
            }

            count++;
        }

        return res;
    }

    public int GetDeckCost()
    {
        int res = 0;
        int index = 0;

        foreach ( CardGangster gangster in _items )
        {
            // The partner slot's cost is excluded, the same way GetDeckPowerWithoutFriend excludes
            // its power.
            if ( gangster != null && index != PARTNER_SLOT )
            {
                res       += gangster.data.cost;
            }

            index++;
        }

        return res;
    }

    public void CleanUp()
    {
        for ( int index = 0; index < _items.Length; ++index )
        {
            // Empties slots whose card has an amount of zero, going through SetItem so power is
            // recomputed.
            if ( _items[index] != null && _items[index].amount == 0 )
            {
                SetItem( null, index );
            }
        }
    }

    ///////////////////////////////////////////////////////////
    //
    // Private and protected methods
    //
    ///////////////////////////////////////////////////////////

    private void OnPowerChanged()
    {
        _power = GetDeckPower();
    }
}
