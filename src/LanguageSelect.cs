/*
 * Language picker with sixteen child buttons named Language_0 to Language_15, each with a Check
 * and a Name child. The selection is kept zero-based here, while the string loader and the user
 * info use one-based indexes, hence the -1 and +1 conversions. OnLanguageSelect only moves the
 * checkmark. OnConfirm saves the choice and returns to the option panel, while Escape returns
 * without saving.
 */
using UnityEngine;
using UnityEngine.UI;

public class LanguageSelect : MonoBehaviour {

    GameObject[] LanguageBtn = new GameObject[17];
    int CurrSelectLanguageIndex = 1;
    public GameObject OptionPanel;

    public Text CaptionText;
    public Text CopyrightText;

    AudioSource EffectAudio;
    public AudioClip SoundClip;

    void Awake () {
        // A runtime-added source plays the click sound, and it plays only when effect sounds are
        // on.
        EffectAudio = gameObject.AddComponent<AudioSource>();
        RefreshUIText();
    }

    public void RefreshUIText() {
        // Converts the loader's one-based language index to this screen's zero-based button index.
        CurrSelectLanguageIndex = StringFileLoader.GetInstance().GetCurrentLanguageIndex() - 1;
        CaptionText.text = StringFileLoader.GetInstance().GetString(43);
        CopyrightText.text = StringFileLoader.GetInstance().GetString(68);
        for (int i = 0; i < 16; i++) {
            LanguageBtn[i] = gameObject.transform.Find("Language_" + i).gameObject;

            GameObject CheckBox = LanguageBtn[i].transform.Find("Check").gameObject;
            Text NameTxt = LanguageBtn[i].transform.Find("Name").GetComponent<Text>();
            if (CurrSelectLanguageIndex == i) {
                CheckBox.SetActive(true);
            } else {
                CheckBox.SetActive(false);
            }
            // Buttons 14 and 15 use strings 121 and 122, and the rest use 44 + i, so button 3
            // reads string 47.
            if(i + 1 == 15) {
                NameTxt.text = StringFileLoader.GetInstance().GetString(121);
            } else if (i + 1 == 16) {
                NameTxt.text = StringFileLoader.GetInstance().GetString(122);
            } else {
                NameTxt.text = StringFileLoader.GetInstance().GetString(44 + i);
            }

            // Names longer than 11 characters are shrunk to font size 17, and nothing here
            // restores a larger size.
            if (NameTxt.text.Length > 11) {
                NameTxt.fontSize = 17;
            }
        }
    }

    void Update() {
        if (Input.GetKeyDown(KeyCode.Escape)) {
            OptionPanel.SetActive(true);
            gameObject.SetActive(false);
        }
    }

    public void OnLanguageSelect(int p_Index)
    {
        if (UserInfoManager.GetInstance().GetUserInfo().IsEffectSoundOn)
        {
            EffectAudio.PlayOneShot(SoundClip);
        }

        // Clears the old check first. An index outside 0–15 then leaves the selection unchanged
        // with no box checked.
        GameObject CheckBox = LanguageBtn[CurrSelectLanguageIndex].transform.Find("Check").gameObject;
        CheckBox.SetActive(false);

        for (int i = 0; i < 16; i++) {
            CheckBox = LanguageBtn[i].transform.Find("Check").gameObject;
            if (p_Index == i) {
                CurrSelectLanguageIndex = p_Index;
                CheckBox.SetActive(true);
            }
        }
    }

    public void OnConfirm() {
        if (UserInfoManager.GetInstance().GetUserInfo().IsEffectSoundOn) {
            EffectAudio.PlayOneShot(SoundClip);
        }
        // Converts back to one-based before storing, and Save persists the choice.
        UserInfoManager.GetInstance().SetSelectedLanguageIndex(CurrSelectLanguageIndex + 1);
        UserInfoManager.GetInstance().Save();
        OptionPanel.SetActive(true);
        gameObject.SetActive(false);
    }
}
