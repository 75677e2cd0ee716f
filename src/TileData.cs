/*
 * Plain value types for a tile's type, building and level, read as XML attributes, and for a board
 * coordinate.
 */
using System.Xml.Serialization;

public struct TileData
{
	[XmlAttribute] public int TileType;
	[XmlAttribute] public int BuildingType;
	[XmlAttribute] public int BuildingLevel;
}

public struct TileLoc
{
	public TileLoc(int x, int y)
	{
		this.x = x;
		this.y = y;
	}

	public int x;
	public int y;
}
