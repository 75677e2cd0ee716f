/*
 * Review prompt that shows text string 67. Confirm logs an analytics event, opens the store page
 * and hides the prompt; cancel only hides it.
 */
using UnityEngine;
using UnityEngine.UI;
public class Review : MonoBehaviour
{
    public Text Contents;
    // Use this for initialization
    void Start()
    {
        Contents.text = StringFileLoader.GetInstance().GetString(67);
    }

    // Update is called once per frame
    void Update()
    {

    }
    public void OnConfirm()
    {
        AdbrixManager.GetInstance().LogEventFirstTime("gotoreview");

        Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.edo2048");

        gameObject.SetActive(false);
    }
    public void OnCancel()
    {
        gameObject.SetActive(false);
    }
}
