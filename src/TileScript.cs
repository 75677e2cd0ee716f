/*
 * Holds the state and visuals of one board tile: its tile data, grid location, trap life and the
 * building, trap and damage-popup objects spawned as children. Game logic changes the data through
 * the level, type, move, earthquake, thunderbolt and trap-life methods. Each of these ends in
 * UpdateBuilding, which rebuilds the child objects from the data. A move-out spawns a separate
 * copy that Update slides for four frames before destroying it, while the tile itself is already
 * empty.
 */
using UnityEngine;
using System.Collections;

using System;

public class TileScript : MonoBehaviour 
{
	private GameObject m_Building;
	private GameObject m_MoveBuilding;
	private GameObject m_Trap;

	private bool m_IsChanged = false;
	private int m_MoveCount = 0;
	private bool m_IsDontTouchMe = false;
	private int m_LifeTime = 0;

	private TileData m_TileData;
	private TileLoc m_TileLoc;

	/// <summary>
	/// Zero means no slide in progress; Update resets it to zero when the countdown ends.
	/// </summary>
	private int m_MoveDirection = 0;
	/// <summary>
	/// Frames left in the current slide; MoveOutBuilding sets it to 4.
	/// </summary>
	private int m_DestinationCount = 0;
	private float m_MoveDeltaX = 0.0f;
	private float m_MoveDeltaY = 0.0f;

	public GameObject NinjaCombineEFX;
	public GameObject NinjaRemoveEFX;
	public GameObject ExplosionEFX;

	private GameObject m_DamagePopup;

	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Each direction moves diagonally, with twice as much X as Y.
		switch (m_MoveDirection) 
		{
		case (int)eDirection.Direction_Left:
			m_MoveDeltaX = -0.2f;
			m_MoveDeltaY = -0.1f;
			break;
		case (int)eDirection.Direction_Right:
			m_MoveDeltaX = 0.2f;
			m_MoveDeltaY = 0.1f;
			break;
		case (int)eDirection.Direction_Up:
			m_MoveDeltaX = -0.2f;
			m_MoveDeltaY = 0.1f;
			break;
		case (int)eDirection.Direction_Down:
			m_MoveDeltaX = 0.2f;
			m_MoveDeltaY = -0.1f;
			break;
		}

		if (this.m_DestinationCount > 0) 
		{
			// Each frame moves 0.7 of the delta, so four frames of a left move travel -0.56 in X
			// and -0.28 in Y.
			m_MoveBuilding.transform.Translate (m_MoveDeltaX * 0.7f, m_MoveDeltaY * 0.7f, 0);

			m_DestinationCount--;

			if (m_DestinationCount == 0) 
			{
				m_MoveDirection = 0;

				if (m_MoveBuilding != null) {
					UnityEngine.Object.DestroyObject (m_MoveBuilding);
				}
			}
		}
	}

	public void InitTile(TileData tileData, int locx, int locy)
	{
		// A tile that is already a trap keeps its trap tile type and takes only the building type
		// and level; any other tile takes the whole incoming data.
		if (m_TileData.TileType == (int)TILE_TYPE.TRAP) 
		{
			m_TileData.BuildingType = tileData.BuildingType;
			m_TileData.BuildingLevel = tileData.BuildingLevel;
		} 
		else 
		{
			m_TileData = tileData;
		}

		m_TileLoc.x = locx;
		m_TileLoc.y = locy;

		// 함정
		if (tileData.TileType == (int)TILE_TYPE.TRAP) 
		{
			// A new trap starts with a life of 3, which DecreaseLifeTime counts down.
			m_LifeTime = 3;

			var trapResource = Resources.Load ("Prefabs/Trap") as GameObject;
			m_Trap = Instantiate(trapResource);
			m_Trap.transform.parent = transform;
			m_Trap.transform.localPosition = new Vector3(0, 0.20f, 0);
			m_Trap.transform.localScale = new Vector3(0.98f, 0.98f, 1);
		}
		
		if (m_TileData.BuildingType != (int)BUILDING_TYPE.NONE) 
		{
			// The prefab path is built from type and level, so type 2 at level 3 loads
			// "Prefabs/Building_2_3".
			var buildingResource = Resources.Load ("Prefabs/Building_" + m_TileData.BuildingType.ToString() + "_" + m_TileData.BuildingLevel.ToString()) as GameObject;
			m_Building = Instantiate(buildingResource);
			m_Building.transform.parent = transform;
			m_Building.transform.localPosition = new Vector3(0, 0.20f, 0);
			m_Building.transform.localScale = new Vector3(0.97f, 0.97f, 1f);

			var buildingAnimator = m_Building.GetComponent<Animator>();
			buildingAnimator.SetBool ("IsNew", true);

			// 함정
			if (m_TileData.TileType == (int)TILE_TYPE.TRAP) 
			{
				buildingAnimator.SetBool ("IsTrap", true);
			}
		}

		// The damage popup exists only if the tile starts with a DAMAGE_UP building;
		// UpdateBuilding never creates it, so PlayDamagePopup does nothing on other tiles.
		if (m_TileData.BuildingType == (int)BUILDING_TYPE.DAMAGE_UP) 
		{
			var damagePopupResource = Resources.Load ("Prefabs/DamagePopup") as GameObject;
			m_DamagePopup = Instantiate(damagePopupResource);
			m_DamagePopup.transform.parent = transform;
			m_DamagePopup.transform.localPosition = new Vector3(0, 0.20f, 0);
		}
	}

	public void UpdateBuilding(bool isNew)
	{
		// 한개발 Hierarchy에 2개 이상 나오는 Tile 오브젝트를 방지하기 위한 처리
		if (m_Trap != null) 
		{
			UnityEngine.Object.DestroyObject(m_Trap);
		}
        
		if (m_TileData.TileType == (int)TILE_TYPE.TRAP) 
		{
			var trapResource = Resources.Load ("Prefabs/Trap") as GameObject;
			m_Trap = Instantiate(trapResource);
			m_Trap.transform.parent = transform;
			m_Trap.transform.localPosition = new Vector3(0, 0.20f, 0);
			m_Trap.transform.localScale = new Vector3(0.98f, 0.98f, 1);
		}

		// 한개발 Hierarchy에 2개 이상 나오는 Tile 오브젝트를 방지하기 위한 처리
		if (m_Building != null) 
		{
			UnityEngine.Object.DestroyObject(m_Building);
		}

		if (m_TileData.BuildingType != (int)BUILDING_TYPE.NONE) 
		{
			var buildingResource = Resources.Load ("Prefabs/Building_" + m_TileData.BuildingType.ToString() + "_" + m_TileData.BuildingLevel.ToString()) as GameObject;
			m_Building = Instantiate(buildingResource);
			m_Building.transform.parent = transform;
			m_Building.transform.localPosition = new Vector3(0, 0.20f, 0);
			m_Building.transform.localScale = new Vector3(0.97f, 0.97f, 1f);

			var buildingAnimator = m_Building.GetComponent<Animator>();
			buildingAnimator.SetBool ("IsNew", isNew);

			// 함정
			if (m_TileData.TileType == (int)TILE_TYPE.TRAP) 
			{
				buildingAnimator.SetBool ("IsTrap", true);
			}
		}
	}

	/// <summary>
	/// Only one sliding copy exists at a time. If a slide is already running, no new copy is made,
	/// but the tile's building is still cleared.
	/// </summary>
	public void MoveOutBuilding(int moveDirection)
	{
		if (m_MoveBuilding == null) 
		{
			m_MoveDirection = moveDirection;
			m_DestinationCount = 4;
			var buildingResource = Resources.Load ("Prefabs/Building_" + m_TileData.BuildingType.ToString() + "_" + m_TileData.BuildingLevel.ToString()) as GameObject;
			m_MoveBuilding = Instantiate(buildingResource);
			m_MoveBuilding.transform.parent = transform;
			m_MoveBuilding.transform.localPosition = new Vector3(0, 0.20f, 0);
			m_MoveBuilding.transform.localScale = new Vector3(0.97f, 0.97f, 1f);
		}

		m_TileData.BuildingType = (int)BUILDING_TYPE.NONE;
		m_TileData.BuildingLevel = 0;

		UpdateBuilding(false);
	}

	/// <summary>
	/// Only move-ins count as moves here; IncreaseMoveCount is the other way to add to the count.
	/// </summary>
	public void MoveInBuilding(int type, int level)
	{
		m_TileData.BuildingType = type;
		m_TileData.BuildingLevel = level;

		UpdateBuilding(false);
		m_MoveCount++;
	}

	/// <summary>
	/// Returns true only when a level-down removes the building. Level 1 becomes an empty tile,
	/// while level 3 drops to 2 and returns false.
	/// </summary>
	public bool BuildingLevelChange(bool isUp)
	{
		bool IsEmpty = false;

		if (isUp) 
		{
			m_TileData.BuildingLevel++;
		} 
		else 
		{
			// The popup plays on every level-down of a DAMAGE_UP building, including the one that
			// destroys it.
			if (m_TileData.BuildingType == (int)BUILDING_TYPE.DAMAGE_UP) 
			{
				// 편법!!
				PlayDamagePopup ();
			}

			if (m_TileData.BuildingLevel > 1) 
			{
				m_TileData.BuildingLevel--;
			} 
			else 
			{
				// 폭파 이펙트
				ExplosionEFX.GetComponent<ParticleSystem> ().Play ();

				m_TileData.BuildingType = (int)BUILDING_TYPE.NONE;
				m_TileData.BuildingLevel = 0;
				IsEmpty = true;
			}
		}

		UpdateBuilding(true);

		m_IsChanged = true;

		return IsEmpty;
	}

	private void PlayDamagePopup()
	{
		if (m_DamagePopup != null) 
		{
			// If the popup is already flagged as playing, it is reset to idle and replayed one
			// frame later, so the animation restarts from the start.
			if (m_DamagePopup.GetComponent<Animator>().GetBool("IsPlay")) 
			{
				m_DamagePopup.GetComponent<Animator> ().PlayInFixedTime ("DamagePopup_Idle");
				StartCoroutine (CorutinePlayDamagePopup ());
			} else 
			{
				m_DamagePopup.GetComponent<Animator> ().PlayInFixedTime ("DamagePopup");
			}
		}
	}

	private IEnumerator CorutinePlayDamagePopup()
	{
		yield return 0;

		m_DamagePopup.GetComponent<Animator> ().PlayInFixedTime ("DamagePopup");
	}

	public void BuildingTypeChange(int type, int level)
	{
		m_TileData.BuildingType = type;
		m_TileData.BuildingLevel = level;

		UpdateBuilding(true);

		m_IsChanged = true;
	}

	public void CombineNinja()
	{
		NinjaCombineEFX.GetComponent<ParticleSystem> ().Play ();

		BuildingTypeChange ((int)BUILDING_TYPE.NINJA, 1);
	}

	public void DestroyNinja(int type, int level)
	{
		NinjaRemoveEFX.GetComponent<ParticleSystem> ().Play ();

		BuildingTypeChange (type, level);
	}

	/// <summary>
	/// Clears only HOME buildings at or below the target level. With target 2, a level 2 home is
	/// removed and a level 3 home stays.
	/// </summary>
	public void Earthquake(int targetLevel)
	{
		if (m_TileData.BuildingType != (int)BUILDING_TYPE.HOME)
			return;

		if (m_TileData.BuildingLevel <= targetLevel) 
		{
			m_TileData.BuildingType = (int)BUILDING_TYPE.NONE;
			m_TileData.BuildingLevel = 0;

			UpdateBuilding(false);
		}
	}

	public bool Thunderbolt()
	{
		// These types are immune and report that no tile was emptied.
		if (m_TileData.BuildingType == (int)BUILDING_TYPE.TEMPLE ||
		    m_TileData.BuildingType == (int)BUILDING_TYPE.NONE ||
		    m_TileData.BuildingType == (int)BUILDING_TYPE.HOME) 
		{
			return false;
		}

		return BuildingLevelChange (false);
	}

	/// <summary>
	/// Returns true only on the call that takes the life from 1 to 0; that call turns the tile back
	/// into a normal, empty tile.
	/// </summary>
	public bool DecreaseLifeTime()
	{
		bool res = false;
		
		m_LifeTime--;

		if (m_LifeTime == 0) 
		{
			// 폭파 이펙트
			ExplosionEFX.GetComponent<ParticleSystem> ().Play ();

			m_TileData.TileType = (int)TILE_TYPE.NORMAL;
			m_TileData.BuildingType = (int)BUILDING_TYPE.NONE;
			m_TileData.BuildingLevel = 0;

			UpdateBuilding(false);
			res = true;
		}

		return res;
	}

	public void UndoBuilding(TileData tiledata)
	{
		m_TileData = tiledata;

		UpdateBuilding(false);

		if (m_TileData.TileType == (int)TILE_TYPE.TRAP) 
		{
			// Undo restores a unit of trap life, wrapping values above 3, so a life of 3 becomes 4
			// and then 4 % 3 = 1.
			m_LifeTime++;
			if (m_LifeTime > 3)
				m_LifeTime %= 3;
		} 
		else 
		{
			m_LifeTime = 0;
		}		
	}

	// 게터 & 세터
	public bool IsDontTouchMe()
	{
		return m_IsDontTouchMe;
	}

	public bool IsChanged()
	{
		return m_IsChanged;
	}

	public bool IsEmpty()
	{
		if (m_TileData.BuildingType == (int)BUILDING_TYPE.NONE)
			return true;

		return false;
	}

	/// <summary>
	/// Clears the per-move flags and count but leaves trap life and tile data untouched.
	/// </summary>
	public void ResetStatus()
	{
		m_IsChanged = false;
		m_MoveCount = 0;
		m_IsDontTouchMe = false;
	}

	public void SetDontTouchMe()
	{
		m_IsDontTouchMe = true;
	}

	public void IncreaseMoveCount()
	{
		m_MoveCount++;
	}

	public TileLoc GetLocation()
	{
		return m_TileLoc;
	}

	public TileData GetTileData()
	{
		return m_TileData;
	}

	public int GetMoveCount()
	{
		return m_MoveCount;
	}

	public int GetTrapLife()
	{
		return m_LifeTime;
	}
}
