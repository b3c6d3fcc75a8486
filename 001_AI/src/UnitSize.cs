/// <summary>
/// Footprint of a unit on the battle grid; the anchor tile is tiles[0] and larger units extend
/// right and up from it. S1x1 must stay 0 (callers test (int)size == 0 for one-tile units).
/// The other names of the one-tile size are left out of XML so that S1x1 is written.
/// </summary>
public enum UnitSize
{
	S1x1 = 0,
	S2x1 = 1,
	S2x2 = 2,
	/// <summary>Medium, the one-tile size.</summary>
	[System.Xml.Serialization.XmlIgnore]
	M = S1x1,
	/// <summary>The one-tile size (UnitSizes.SMALL).</summary>
	[System.Xml.Serialization.XmlIgnore]
	SMALL = S1x1,
	/// <summary>The one-tile size (UnitSizeEnum.MEDIUM).</summary>
	[System.Xml.Serialization.XmlIgnore]
	MEDIUM = S1x1
}
