// The tile and building enums are one thing under two names; their numbers agree.
public enum eTileType
{
	Normal = 1,
	Trap = 2,
}

public enum TILE_TYPE
{
	NORMAL = 1,
	TRAP = 2,
}

public enum eBuildingType
{
	None = 0,
	Building = 1,
	Wall = 2,
	Bomb = 3,
	Ruin = 4,
	Ninja = 5,
}

// HOME is a building, DAMAGE_UP the watchtower, NINJA the gold bar two ninjas make, TEMPLE the ruin.
public enum BUILDING_TYPE
{
	NONE = 0,
	HOME = 1,
	DAMAGE_UP = 2,
	NINJA = 3,
	TEMPLE = 4,
}

public enum eDirection
{
	Direction_Left = 1,
	Direction_Right = 2,
	Direction_Up = 3,
	Direction_Down = 4,
}

public enum eClearType
{
	Score = 1,
	Building = 2,
	Turn = 3,
	Ninja = 4,
	Wall = 5,
	TimeAttack = 6,
	Survival = 7,
}

public enum eItemCount
{
	eItemCount_Dummy = 0,
	eItemCount_Undo = 1,
	eItemCount_Demolition = 2,
	eItemCount_Redevelopment = 3,
	eItemCount_Coin = 4,
}

public enum eFirstRewardItemType
{
	None = 0,
	Coin = 4,
}

public enum eItem
{
	BONUS = 1,
	HEALING = 2,
	TIMEINCREASE = 3,
	GOLD = 4,
}

public enum eGameMode
{
	eGameMode_Normal = 0,
}

// String indices in Resources/Text/text_NN.xml.
public enum StringFileInfo
{
	DAILY_BONUS = 300,
	MANUAL_OPERATE = 301,		// 301 to 305: one per first-stage tutorial phase
	MANUAL_OPERATE_END = 309,
}

public static class OutsideConst
{
	public enum eString
	{
		TitleType = 201,
		MissionGoal = 202,
		CurrentMission = 203,
		Btn_Continue = 204,
		Achievement_Score = 205,
		Achievement_Block = 206,
		Achievement_Turn = 207,
		Achievement_Monster = 208,
		Achievement_Wall = 209,
		DESCRIPT_MODE_TIMEATTACK = 210,
		DESCRIPT_MODE_SURVIVAL = 211,
		TIME_SUB_TIMEATTACK = 212,
		TIME_SUB_SURVIVAL = 213,
	}

	public enum eAdbrixEvent
	{
		stage_start,
		stagestart_,
		stage_clear_,
		stage_first_clear_,
		stage_Failed_,
		ingame_adreward_,
		ingame_useitem_,
		ingame_purchaseitem_,
	}
}
