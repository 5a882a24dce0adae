public class CardMap : Card
{
    public enum STATUS
    {
        LOCKED,
        UNLOCKED,
        NEXT,
        SPECIAL
    }

    public STATUS status { get; set; }

    public new DataMap data
    {
        get { return base.data as DataMap; }
        set { base.data = value; }
    }

    public int housesCount
    {
        get { return data.buildings.Count; }
    }

    public int progress
    {
        get
        {
            int result = 0;
            foreach (DataBuilding building in data.buildings)
            {
                CardHouse house = GameManager.instance.profile.houseProgression[building.id];
                if (house != null && house.status == CardHouse.STATUS.DONE)
                {
                    result++;
                }
            }
            return result;
        }
    }

    public bool isCompleted
    {
        get { return progress >= housesCount; }
    }

    public bool enableToCapture
    {
        get { return status != STATUS.LOCKED && status != STATUS.NEXT && data.enabled; }
    }

    public CardHouse GetCurHouse()
    {
        CardHouse result = null;
        foreach (DataBuilding building in data.buildings)
        {
            CardHouse house = GameManager.instance.profile.houseProgression[building.id];
            if (house != null && house.status != CardHouse.STATUS.DONE && (result == null || building.captureOrder < result.data.captureOrder))
            {
                result = house;
            }
        }
        return result;
    }
}
