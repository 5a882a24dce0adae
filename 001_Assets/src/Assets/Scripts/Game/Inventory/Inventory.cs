/*
 * Stores cards of type T in a dictionary keyed by string id, and stacks copies through each card's
 * amount. A new item's id is its data id. When the entry already at that id reports Uniq(), a ".n"
 * suffix is added, so unique cards get separate entries while others stack on one. Save asks each
 * card to write itself into a SaveArray and stores the limit. Load re-adds each saved id, strips
 * the suffix to find the data, lets the card load its own values, and then restores the limit,
 * which is capped by consts.gangSlotMax.
 */
using System;
using System.Collections.Generic;

public class Inventory< T > : IEnumerable<T> where T : Card
{
    // Constants.
    private const string SAVE_INVENTORY      = "Items";
    /// <summary>
    /// Written by Save only when the limit is above zero.
    /// </summary>
    private const string SAVE_INVENTORY_LIMIT = "Limit";

    // Inventory items.
    private	Dictionary<string, T>   _inventory = new Dictionary<string, T>();
    
    // Inventory limit.
    private int                     _limit;

	///////////////////////////////////////////////////////////
	//
	// IEnumerator implementation
	//
	///////////////////////////////////////////////////////////

	System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
	{
		return GetEnumerator();
	}

    ///////////////////////////////////////////////////////////
    //
    // Properties
    //
    ///////////////////////////////////////////////////////////

	public int limit
	{
		get{ return _limit;}
		// Values above gangSlotMax are capped; with a maximum of 50, setting 60 stores 50.
		set{ _limit = Math.Min(value, GameManager.instance.consts.gangSlotMax); }
	}

    ///////////////////////////////////////////////////////////
    //
    // Public methods
    //
    ///////////////////////////////////////////////////////////
	
	public T this[string name] 
	{  
		get 
        {
			T val;
			
			// An unknown id returns null instead of throwing.
			if ( _inventory.TryGetValue(name, out val) )
            {
				return val;
			}
			else
            {
				return null;
			}
		}
	}

    /// <summary>
    /// Gets the enumerator.
    /// </summary>
    /// <returns>The enumerator.</returns>
	public IEnumerator<T> GetEnumerator()
	{
		// Yields cards in dictionary order, which GetFirstItem and GetLastItem also depend on.
		return _inventory.Values.GetEnumerator();
	}

    /// <summary>
    /// Gets the values.
    /// </summary>
    /// <returns>The values.</returns>
	public Dictionary<string, T>.ValueCollection GetValues()
	{
		return _inventory.Values;
	}

    public int Count
    {
        get
        {
            return _inventory.Count;
        }
    }

    /// <summary>
    /// Adds a new item to the collection.
    /// </summary>
    /// <param name="id">Collection ID.</param>
    private T AddItem( string id )
    {
        // For "abc.2" the data is looked up as "abc", while the full "abc.2" remains the
        // dictionary key.
        int index = id.IndexOf( '.' );
        string dataId = (index >= 0) ? id.Substring( 0, index ) : id;

        Data data = GameManager.instance.database[dataId];
        if ( data == null )
        {
            // Returns null when the id has no data, and the caller in Load skips such entries.
            return null;
        }

        return AddItem( data, id, 1 );
    }

    public T AddItem( Data data )
    {
        return AddItem( data, 1 );
    }

    public T AddItem( Data data, int amount )
    {
        // Counter 0 starts the id search at the bare data id.
        string id   = CreateId( data, 0 );

        return AddItem( data, id, amount ); 
    }

    private T AddItem( Data data, string id, int amount )
    {
        T val;
        
        // An existing entry at this id only has its amount increased.
        if ( _inventory.TryGetValue(id, out val) )
        {
			val.amount += amount;
			_inventory[id] = val;
        }
        else
        {
            // Activator.CreateInstance<T> needs T to have a public parameterless constructor.
            val = Activator.CreateInstance<T>();
            val.Init( data, id );
            val.amount = amount;
            
            _inventory.Add( id, val );
        }

        return _inventory[id];
    }

    private string CreateId( Data data, int counter )
    {
        // Counter 0 gives "x", and counter 1 gives "x.1".
        string id = (counter > 0) ? data.id + "." + counter : data.id;
        T val;

        // The search goes on while the occupying entry is unique: if "x" and "x.1" are both
        // unique, the result is "x.2". If the entry at "x" is not unique, "x" is returned and the
        // new amount stacks onto it.
        if ( _inventory.TryGetValue( id, out val ) && val.Uniq() )
        {
            id = CreateId( data, counter + 1 );
        }

        return id;
    }

    public void RemoveItem( T cardItem )
    {
        T val;
        
        // Takes one off the stack, and removes the entry when its amount is 1 or less.
        if ( _inventory.TryGetValue(cardItem.id, out val) )
        {
            if ( val.amount > 1 )
                val.amount--;
            else
                _inventory.Remove( cardItem.id );
        }
    }

    public void RemoveAllItems()
    {
        _inventory.Clear();
    }

    public int GetItemAmount( Data itemData )
    {
        T val;
        // Looks up only the bare data id, so entries with a suffix are not counted.
        if ( _inventory.TryGetValue( itemData.id, out val ) )
        {
            return val.amount;
        }

        return 0;
    }

    public int GetAllItemAmount()
    {
        int       amount     = 0;
        
        foreach ( T val in _inventory.Values )
        {
            amount += val.amount;
        }
        
        return amount;
    }

    public T GetItem( string id )
    {
        T val;
        if ( _inventory.TryGetValue(id, out val) )
        {
            return val as T;
        }

        return null;
    }

    /// <summary>
    /// Returns first item in specified cathegory
    /// </summary>
    /// <returns></returns>
    /// <param name="id">Cathegory identifier.</param>
    public T GetFirstItem( string id )
    {
        // Compares the data id, so suffixed entries match too; the first match in dictionary order
        // is returned.
        foreach ( T item in _inventory.Values )
        {
            if ( item.data.id == id )
            {
                return item;
            }
        }

        return null;
    }
    
    /// <summary>
    /// Gets first item.
    /// </summary>
    /// <returns>First item or null if inventory is empty.</returns>
    public T GetFirstItem()
    {
        foreach ( T item in _inventory.Values )
        {
            return item;
        }

        return null;
    }
    
    /// <summary>
    /// Gets the last item.
    /// </summary>
    /// <returns>The last item.</returns>
    public T GetLastItem()
    {
        T lastItem = null;
        
        foreach ( T item in _inventory.Values )
        {
            lastItem = item;
        }
        
        return lastItem;
    }

    /// <summary>
    /// Clears inventory and sets it to default state (empty!)
    /// </summary>
    public void Reset()
    {
        // Only the items are cleared; _limit keeps its value.
        _inventory = new Dictionary<string, T>();
    }

    public void Save( SaveObject saveObject )
    {
        SaveArray saveArray = new SaveArray();
        // Iterates over a copy of the values.
        List< T > items     = new List<T>( _inventory.Values );
        foreach ( T item in items )
        {
            item.Save( saveArray );
        }

        saveObject[SAVE_INVENTORY] = saveArray;
        if ( limit > 0 )
        {
            saveObject[SAVE_INVENTORY_LIMIT] = new SaveNumber(limit);
        }
    }

    public void Load( SaveObject saveObject )
    {
        if ( saveObject == null )
        {
            return;
        }
        
        SaveArray saveArray     = (SaveArray)saveObject[SAVE_INVENTORY];

        // Each saved entry is an array whose first element is the item's id.
        foreach ( SaveArray item in saveArray )
        {
            // retrieve the id
            string unique = (string)item[0];
            
            // create the item.
            T invItem = AddItem( unique );

            // load the instanced values.
            if ( invItem != null )
            {
                // Skipped when AddItem found no data for the id.
                invItem.Load( item );
            }
        }

        // Загружаем лимит
        limit = (int)saveObject[SAVE_INVENTORY_LIMIT];
    }

    public void UpdateStatus()
    {
        bool needSave = false;

        foreach ( Card card in _inventory.Values )
        {
            // The non-short-circuit |= calls StatusChanged on every card, and the progress is
            // saved once if any card changed.
            needSave |= card.StatusChanged();
        }

        if ( needSave )
        {
            GameManager.instance.SaveProgress();
        }
    }
}
