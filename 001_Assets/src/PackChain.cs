/*
 * Tracks progress through a pack chain as a step number and a purchase count within that step. It
 * saves both together with the end time of the last shop override that reset them. Progress
 * advances the step after enough purchases. TestNewOverride restarts the chain when the shop item
 * carries a later override end.
 */
using System;

public class PackChain : Card
{
	private int _step;
	private int _purchasesCount;
	private DateTime _lastOverrideTime;

	public int step
	{
		get { return _step; }
	}

	public int purchasesCount
	{
		get { return _purchasesCount; }
	}

	public new DataPackChain data
	{
		get { return base.data as DataPackChain; }
		set { base.data = value; }
	}

	public override void Init(Data data, string id)
	{
		this.data = data as DataPackChain;
		this.id = id;
	}

	public override void Save(SaveArray saveInventory)
	{
		SaveArray saveItem = new SaveArray();
		saveItem.Add((SaveValue)data.id);
		saveItem.Add((SaveValue)_step);
		saveItem.Add((SaveValue)_purchasesCount);
		saveItem.Add((SaveValue)_lastOverrideTime.ToString());
		saveInventory.Add(saveItem);
	}

	public override void Load(SaveArray saveItem)
	{
		// Index 0 holds the data id that Save writes first, so the fields start at 1 in the same
		// order.
		int index = 1;
		_step = GetValue(saveItem, index++, 0);
		_purchasesCount = GetValue(saveItem, index++, 0);
		string lastOverride = GetValue(saveItem, index++, string.Empty);
		_lastOverrideTime = string.IsNullOrEmpty(lastOverride) ? Utils.GetCurTime().ToLocalTime() : DateTime.Parse(lastOverride);
	}

	public void Progress(int purchasesMax)
	{
		_purchasesCount++;
		// With purchasesMax 3, the third call moves to the next step and resets the count to 0.
		if (_purchasesCount >= purchasesMax)
		{
			_step++;
			_purchasesCount = 0;
		}
	}

	public void TestNewOverride(PackShopItem shopItem)
	{
		// Storing the new end time means the same override resets the chain only once.
		if (shopItem != null && shopItem.overrideEnd.HasValue && shopItem.overrideEnd.Value > _lastOverrideTime)
		{
			_lastOverrideTime = shopItem.overrideEnd.Value;
			_step = 0;
			_purchasesCount = 0;
		}
	}
}
