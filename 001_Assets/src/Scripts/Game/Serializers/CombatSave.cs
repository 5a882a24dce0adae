/*
 * XML shapes for storing a combat in progress with XmlSerializer. CombatSave holds the top-level
 * state: combat, house, wave, turn, active side, coop partner, both decks and drops.
 * CombatDeckGangsterSave is one deck card, and CombatGangsterSave is one gangster on the field
 * with its health and ability timers. XML names come from the attribute strings, so renaming a C#
 * field keeps saved files readable but changing an attribute string does not.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

public class CombatGangsterSave
{
	[XmlAttribute("sceneSide")]
	public int sceneSide;

	[XmlAttribute("id")]
	public int id;

	[XmlAttribute("name")]
	public string name;

	[XmlAttribute("covered")]
	public bool covered;

	[XmlAttribute("opponentId")]
	public int opponentId;

	[XmlAttribute("supportId")]
	public int supportId;

	[XmlAttribute("health")]
	public int health;

	[XmlAttribute("counters")]
	public int counters;

	/// <summary>
	/// The XML name differs from the field name, so saved files use "abilityEffectTurns".
	/// </summary>
	[XmlAttribute("abilityEffectTurns")]
	public int abilityEffectTurnsTillFinish;

	[XmlAttribute("abilityEffectCounter")]
	public int abilitySubeffectCounter;

	[XmlAttribute("abilityTurnsTillActive")]
	public int abilityTurnsTillActive;
}
public class CombatDeckGangsterSave
{
	[XmlAttribute("id")]
	public string id;

	[XmlAttribute("level")]
	public int level;

	[XmlAttribute("xp")]
	public int xp;

	/// <summary>
	/// XmlSerializer uses this constructor, so a card saved without an id attribute loads with an
	/// empty id instead of null.
	/// </summary>
	public CombatDeckGangsterSave()
	{
		id = string.Empty;
	}
}
public class CombatSave
{
	[XmlAttribute("version")]
	public int version;

	[XmlAttribute("auto")]
	public bool auto;

	[XmlAttribute("xp")]
	public int xp;

	[XmlAttribute("mapName")]
	public string mapName;

	[XmlAttribute("combatName")]
	public string combatName;

	[XmlAttribute("house")]
	public string house;

	[XmlAttribute("wave")]
	public int wave;

	[XmlAttribute("partner")]
	public int partner;

	[XmlAttribute("partnerName")]
	public string partnerName;

	[XmlAttribute("partnerLevel")]
	public int partnerLevel;

	[XmlAttribute("partnerRelation")]
	public int partnerRelation;

	/// <summary>
	/// XmlSerializer writes this DateTime attribute in the xs:dateTime format.
	/// </summary>
	[XmlAttribute("partnerLastPlayed")]
	public DateTime partnerLastPlayed;

	[XmlAttribute("partnerGangster")]
	public string partnerGangster;

	[XmlAttribute("partnerGangsterLevel")]
	public int partnerGangsterLevel;

	[XmlArray("enemyDeck")]
	public List<CombatDeckGangsterSave> enemyDeck;

	[XmlArray("gangsterDeck")]
	public List<CombatDeckGangsterSave> gangsterDeck;

	[XmlArray("CombatGangsters")]
	public List<CombatGangsterSave> combatGangsters;

	[XmlAttribute("activeSide")]
	public int activeSide;

	[XmlAttribute("turn")]
	public int turn;

	/// <summary>
	/// dropIds and dropLevels are stored as separate arrays, matched by index like the lists in
	/// CombatResult.
	/// </summary>
	[XmlArray("dropIds")]
	public List<string> dropIds;

	[XmlArray("dropLevels")]
	public List<int> dropLevels;
}
