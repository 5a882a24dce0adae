using System.Collections.Generic;

public class GangsterDeckComparer : IComparer<CombatDeckDescription>
{
    public int Compare(CombatDeckDescription x, CombatDeckDescription y)
    {
        return x.deck.power.CompareTo(y.deck.power);
    }
}
