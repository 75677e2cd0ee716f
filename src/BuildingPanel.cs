/*
 * Shows one slot per building level, with artwork for the levels the player has reached and a
 * placeholder for the rest. Enabling the panel runs RefreshUI, which reads the user's highest
 * building level and puts a badge on newly gained levels. It then clears that new-level list in
 * UserInfoManager and, one frame later, scrolls toward the highest level. Escape or OnClose hides
 * the panel.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class BuildingPanel : MonoBehaviour {
    /// <summary>
    /// Level 3 formats to Sprite/LV_03_01; the 00 pattern pads the level to two digits.
    /// </summary>
    const string BUILDING_TEXTURE_LEVEL = "Sprite/LV_{0:00}_01";
    const string BUILDING_TEXTURE_UNKNOWN = "Sprite/LV_Unknown";
    public ScrollRect m_Scroll;
    public GameObject[] m_Buildings = new GameObject[20];
    
	// Use this for initialization
	void Start () {
        
	}
	
	// Update is called once per frame
	void Update () {
        if (Input.GetKeyDown(KeyCode.Escape)) { gameObject.SetActive(false); }
	}

    void OnEnable()
    {
        RefreshUI();
    }

    public void RefreshUI() {
        var info = UserInfoManager.GetInstance().GetUserInfo();
        for (int i = 0; i < m_Buildings.Length; ++i) {
            // Slot i shows level i+1, so a HighLevelBuilding of 3 unlocks slots 0 to 2.
            if (info.HighLevelBuilding > i) { 
                SetBuilding(m_Buildings[i], i + 1, true);
            }
            else { 
                SetBuilding(m_Buildings[i], i + 1, false);
            }
        }
        
        // Cleared only after every slot has read the list, so the badges appear on this refresh
        // and not on later ones.
        UserInfoManager.GetInstance().ClearNewLevelBuildingIndex();
        StartCoroutine(RefreshUIScrollFocus());
    }

    IEnumerator RefreshUIScrollFocus() {
        // Waits one frame before setting the scroll position and forcing a canvas update.
        yield return 0;

        var info = UserInfoManager.GetInstance().GetUserInfo();
        // With 20 slots and level 3 this gives 2/20 = 0.1; a level of 0 gives a negative value
        // that the clamp raises to 0.
        m_Scroll.horizontalNormalizedPosition = Mathf.Clamp01((info.HighLevelBuilding - 1)/ (float)m_Buildings.Length);
        Canvas.ForceUpdateCanvases();
    }

    public void OnClose() { 
        gameObject.SetActive(false);
    }

    void SetBuilding(GameObject building, int level, bool gain) {
        var textureName = BUILDING_TEXTURE_UNKNOWN;

        if (gain) { textureName = string.Format(BUILDING_TEXTURE_LEVEL, level); }
        var image = building.GetComponent<Image>();
        image.sprite = Resources.Load(textureName, typeof(Sprite)) as Sprite;

        building.transform.FindChild("Text").GetComponent<Text>().text = "Lv." + level;

        GameObject levelNew = building.transform.FindChild("Image").gameObject;
        levelNew.SetActive(false);

        var newlyGainBuilding = UserInfoManager.GetInstance().GetNewLevelBuildingIndex();
        if (newlyGainBuilding.Contains(level)) { levelNew.SetActive(true); }
    }
}
