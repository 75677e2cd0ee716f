/*
 * Describes one stage as XmlSerializer reads it: single numbers are XML attributes, while the
 * start board, the fixed tile and the candidate tiles are child elements made of TileData.
 */
using System.Xml.Serialization;

public struct StageData
{
	[XmlAttribute] public int Index;
	/// <summary>
	/// Side length of the square board, so StartTileArr holds TileSize * TileSize tiles; with
	/// TileSize 4 the tile at (1, 2) is element 1 + 2 * 4 = 9.
	/// </summary>
	[XmlAttribute] public int TileSize;
	// Tile at (x, y) is StartTileArr[x + y * TileSize].
	public TileData[] StartTileArr;
	[XmlAttribute] public int EndConditionMainType;
	[XmlAttribute] public int EndConditionSub1;
	[XmlAttribute] public int EndConditionSub2;
	[XmlAttribute] public int ClearConditionScore1;
	[XmlAttribute] public int ClearConditionScore2;
	[XmlAttribute] public int RewardGold;
	[XmlAttribute] public int FirstRewardItemType;
	[XmlAttribute] public int FirstRewardItemCount;
	[XmlAttribute] public int TutorialStartIndex;
	[XmlAttribute] public int TutorialPageCount;
	public TileData FixedTile;
	[XmlAttribute] public int FixedTileCoolTime;
	[XmlAttribute] public int TileCandidateCount;
	// Cumulative chances out of 10000, one per candidate tile.
	[XmlAttribute] public int[] CandidateTileRatioArr;
	public TileData[] CandidateTileArr;
}
