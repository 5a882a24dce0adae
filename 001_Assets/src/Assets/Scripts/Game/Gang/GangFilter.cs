/*
 * Sorts lists of selectable cards by one chosen stat (level, damage, health or cost), highest
 * value first. The current filter index picks, at the same position, a localized name key, an
 * INFO_TYPE and a comparison delegate, so the three arrays must keep the same length and order.
 * ChangeFilter and SetFilter move that index; Sort then places empty cards last and evolution
 * materials after the other cards. Within a group it uses the stat, then rarity, colour id and
 * data id to break ties.
 */
using System;
using System.Collections.Generic;

using Zenmetor.Localization;

public class GangFilter
{
    public delegate int GangsterComparison< CardGangster >( CardGangster a, CardGangster b );

    private         int             _curFilterIndex = 0;
    /// <summary>
    /// String keys for Strings.GetString; index i here matches filtersInfoType[i] and delegates[i].
    /// </summary>
    private         string[]        filters         = new[] {"IDS_TEXTS_STAT_NAME_LVL", "IDS_TEXTS_STAT_NAME_DMG", "IDS_TEXTS_STAT_NAME_HP", "IDS_TEXTS_STAT_NAME_COST"};
    private         INFO_TYPE[]     filtersInfoType = new[] {INFO_TYPE.LEVEL, INFO_TYPE.DAMAGE, INFO_TYPE.HEALTH, INFO_TYPE.COST};

    public          int             curFilterIndex          { get { return _curFilterIndex; } }

    public          GangsterComparison< CardGangster >[]    delegates;

    public GangFilter()
    {
        // Order must match the filters array, because Cmp indexes this array with the same
        // _curFilterIndex.
        delegates = new GangsterComparison< CardGangster >[]
        {
            ( CardGangster a, CardGangster b ) => CmpLevel( a, b ),
            ( CardGangster a, CardGangster b ) => CmpDamage( a, b ),
            ( CardGangster a, CardGangster b ) => CmpHealth( a, b ),
            ( CardGangster a, CardGangster b ) => CmpCost( a, b )
        };
    }

    public void Sort( List< SelectableCard > list )
    {
        list.Sort( delegate( SelectableCard a, SelectableCard b )
        {
            // Two entries with the same card, including two null cards, compare equal here;
            // SortNullCards alone would return -1 for a null pair.
            return a.card == b.card ? 0 : Cmp( a, b );
        }
        );
    }

    public void ChangeFilter( int dIndex )
    {
        // dIndex is a step such as +1 or -1 added to the current index; the result goes through
        // SetFilter.
        SetFilter( _curFilterIndex + dIndex );
    }

    public void SetFilter( int index )
    {
        // The result is passed through Utils.CyclicClamp with bounds 0 and filters.Length - 1,
        // which is 0..3 for the four filters.
        _curFilterIndex = Utils.CyclicClamp( index, 0, filters.Length - 1 );
    }

    public string GetCurFilterName()
    {
        return Strings.GetString( filters[_curFilterIndex] );
    }
    
    public INFO_TYPE GetCurFilterInfoType()
    {
        return filtersInfoType[_curFilterIndex];
    }

    private int SortNullCards( SelectableCard a, SelectableCard b )
    {
        // b is checked first, so a card sorts before an empty slot and an empty slot sorts after
        // any card.
        if ( b.card == null )
            return -1;

        if ( a.card == null )
            return 1;

        return 0;
    }

    private int Cmp( SelectableCard a, SelectableCard b )
    {
        int res = SortNullCards( a, b );
        if ( res == 0 )
        {
            // Both cards are cast to CardGangster, and the code reads data from them without a
            // null check.
            CardGangster aCard = a.card as CardGangster;
            CardGangster bCard = b.card as CardGangster;

            if ( aCard.data.isEvoMaterial != bCard.data.isEvoMaterial )
            {
                // An evolution material always sorts after a card that is not one, whatever the
                // chosen stat.
                res = aCard.data.isEvoMaterial ? 1 : -1;
            }
            else
            {
                // Each delegate returns 1 when a's stat is lower, which puts higher values first.
                res = delegates[_curFilterIndex]( aCard, bCard );

                if ( res == 0 )
                {
                    // Higher rarity goes first, like the stat comparisons.
                    res = aCard.data.rarity < bCard.data.rarity ? 1 : aCard.data.rarity > bCard.data.rarity ? -1 : 0;

                    if ( res == 0 )
                    {
                        // Colour id and then data id are compared in ascending order, so every
                        // remaining tie gets a fixed order.
                        res = aCard.data.color.id.CompareTo( bCard.data.color.id );

                        if ( res == 0 )
                        {
                            res = aCard.data.id.CompareTo( bCard.data.id );
                        }
                    }
                }
            }
        }

        return res;
    }

    private int CmpLevel( CardGangster a, CardGangster b )
    {
        // Level 5 against level 3 gives a.level > b.level, which returns -1, so the level-5 card
        // comes first.
        return a.level < b.level ? 1 : a.level > b.level ? -1 : 0;
    }
    
    private int CmpDamage( CardGangster a, CardGangster b )
    {
        return a.damage < b.damage ? 1 : a.damage > b.damage ? -1 : 0;
    }
    
    private int CmpHealth( CardGangster a, CardGangster b )
    {
        return a.health < b.health ? 1 : a.health > b.health ? -1 : 0;
    }
    
    private int CmpCost( CardGangster a, CardGangster b )
    {
        return a.data.cost < b.data.cost ? 1 : a.data.cost > b.data.cost ? -1 : 0;
    }
}
