/*
 * Plain data template for a sorcerer lord that XmlSerializer can read and write through its public
 * fields.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

public class SorcererLordTemplate {

	public int id;
	public int[] tiers;
	public int basePower;
	public int baseGoldIncome;
	public List<DisciplineEnum> disciplines;
	public int startGold;
	public int startMana;
	public int startSpellcraft;
	public int AIID;

	public DLCType dlc;

	/// <summary>
	/// XmlSerializer skips the fields marked XmlIgnore, so they keep their defaults after
	/// deserializing and must be filled in some other way.
	/// </summary>
	[XmlIgnore]
	public bool preset;
	[XmlIgnore]
	public string name;
	[XmlIgnore]
	public string bio;
	[XmlIgnore]
	public int iconId;
}
