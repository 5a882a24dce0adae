/*
 * Tracks recently met coop partners together with the time of the fight and a per-partner cooldown
 * counter measured in fights. It is persisted under the "COOP_PARTNERS" key as arrays of [name,
 * time string, counter]. RegisterGameWithPartner advances counters, ClearExpired drops entries
 * that are both old and off cooldown, and the query methods decide bonuses and cooldowns from the
 * same list.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class RecentCoopPartners
{
	private List<Partner> _partners;

    public RecentCoopPartners()
    {
	    _partners = new List<Partner>();
    }

	public List<Partner> PartnersList
	{
		get
		{
			return _partners;
		}
	}

	public void Save(SaveObject saveObject)
	{
		SaveArray saveData = new SaveArray();

        foreach( Partner partner in _partners )
		{
			SaveArray sa = new SaveArray();
			partner.Save(sa);
			saveData.Add(sa);
		}
		saveObject["COOP_PARTNERS"] = saveData;
	}

	/// <summary>
	/// Appends to the current list without clearing it. Entries with only two elements get a
	/// counter of 0 rather than -1.
	/// </summary>
	public void Load(SaveObject saveObject)
	{
		if (saveObject == null)
		{
			return;
		}
		SaveArray data = saveObject["COOP_PARTNERS"] as SaveArray;

		foreach (SaveArray sa in data)
		{
			string name = (string)sa[0];
			DateTime timeStr = DateTime.Parse( (string)sa[1] );
			int counter = 0;
			if (sa.Count > 2)
			{
				counter = (int)sa[2];
			}
			_partners.Add(new Partner(name, timeStr, counter));
		}
	}

	/// <summary>
	/// The named partner's counter advances only when addCooldown is set, and its stored time is
	/// left unchanged. Every other partner whose counter is 0 or higher advances by one, so each
	/// fight moves the cooldowns of the other partners toward their reset.
	/// </summary>
	public void RegisterGameWithPartner( string name, DateTime time, bool addCooldown )
	{		
		bool wasEntryFound = false;
		foreach( Partner partner in _partners )
		{
			if( partner.PlayerName.Equals(name) )
			{
				if( addCooldown )
				{
					partner.IncreaseCounter();
				}
				wasEntryFound = true;
			}
			else if( partner.CooldownCounter >=0)
			{
				partner.IncreaseCounter();
			}
		}
		if( !wasEntryFound )
		{
			Partner newPartner = new Partner(name, time);
			_partners.Add( newPartner );
			if( addCooldown )
			{
				newPartner.IncreaseCounter();
			}
		}
	}

	public void ClearExpired( DateTime currentTime )
	{
		for (int i = 0; i < _partners.Count; i++)
		{
            // An entry is removed only if it is older than the reset window and its counter is -1;
            // the i-- keeps the loop from skipping the element that shifts into the freed slot.
            if( currentTime.Subtract( _partners[i].CoopTimeStr) .TotalMinutes > GameManager.instance.multiplayerConsts.COOP_REWARD_RESET_TIME_MINUTES
            	&& _partners[i].CooldownCounter < 0 )
			{
				_partners.Remove(_partners[i]);
				i--;
            }
		}
	}

	/// <summary>
	/// Returns false if any entry with this name lies inside the reset window; unknown names return
	/// true.
	/// </summary>
	public bool ShouldReceiveBonus(string playerName, DateTime currentTime)
	{		
		foreach (Partner partner in _partners)
		{
			if (partner.PlayerName.Equals(playerName))
			{
				TimeSpan timeSinceLastFight = currentTime.Subtract(partner.CoopTimeStr);
				if( timeSinceLastFight.TotalMinutes < GameManager.instance.multiplayerConsts.COOP_REWARD_RESET_TIME_MINUTES ) 
				{
					return false;
				}
			}
		}
		return true;
	}

	public bool IsPartnerOnCooldown(string name)
	{
		foreach (Partner partner in _partners)
		{
			if (partner.PlayerName.Equals(name))
			{
				// The first entry with a matching name decides: counters from 0 up to one below
				// the fight limit count as on cooldown, and -1 does not.
				if (partner.CooldownCounter >= 0 
					&& partner.CooldownCounter < GameManager.instance.multiplayerConsts.COOP_USAGE_COOLDOWN_IN_FIGHTS)
				{
					return true;
				}
					return false;
			}
		}
		return false;
	}

	public void UserStatusChanged(string name)
	{		
		for (int i = 0; i < _partners.Count; i++)
		{
			if (_partners[i].PlayerName.Equals(name))			
				_partners.Remove(_partners[i]);			
		}
		GameManager.instance.SaveProgress();
	}

	public class Partner
	{		
		public string PlayerName;
		public DateTime CoopTimeStr;
		/// <summary>
		/// -1 means no cooldown; IncreaseCounter resets to this value once the limit is reached.
		/// </summary>
		public int CooldownCounter = -1;

		public Partner(string name, DateTime timeStr)
		{
			PlayerName = name;
			CoopTimeStr = timeStr;
		}

		public Partner(string name, DateTime timeStr, int counter)
		{
			PlayerName = name;
			CoopTimeStr = timeStr;
			CooldownCounter = counter;
		}

		public void Save(SaveArray sa)
		{
			sa.Add(PlayerName);
			sa.Add(new SaveString(CoopTimeStr.ToString()));
			sa.Add(CooldownCounter);
		}
				
		/// <summary>
		/// With a limit of 3 the counter goes from -1 to 0, 1 and 2, and the next call makes it 3,
		/// which is reset to -1.
		/// </summary>
		public void IncreaseCounter()
		{
			CooldownCounter++;
			if ( CooldownCounter >= GameManager.instance.multiplayerConsts.COOP_USAGE_COOLDOWN_IN_FIGHTS )
			{
				CooldownCounter = -1;
			}			
		}

		/// <summary>
		/// Uses &gt; 0, so a counter of 0 is not on cooldown here although IsPartnerOnCooldown
		/// returns true for it.
		/// </summary>
		public bool IsOnCooldown()
		{
			return CooldownCounter > 0;
		}
	}
}
