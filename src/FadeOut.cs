/*
 * Waits for a first touch or a left click anywhere, then raises BlackImg's alpha at FadeInSpeed
 * per second, about a third of a second at 3. At full opacity it unloads this object's scene,
 * adds Result_Success and disables itself, so that happens once.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class FadeOut : MonoBehaviour {

	public Image BlackImg;
	float deltaTime = 0f;
	public float FadeInSpeed = 3f;
	float alpha = 0f;
	bool isRun = false;
	
	// Update is called once per frame
	void Update () {
        if (isRun == true)
        {
            deltaTime += Time.deltaTime;
            alpha += FadeInSpeed * Time.deltaTime;
            BlackImg.color = new Color(BlackImg.color.r, BlackImg.color.g, BlackImg.color.b, alpha);
            if (alpha >= 1f)
            {
                SceneManager.UnloadSceneAsync(gameObject.scene);
                SceneManager.LoadScene("Result_Success", LoadSceneMode.Additive);
                enabled = false;
                
            }


        }

        //클릭감지
        if (Input.touches.Length > 0)
        {
            // Only the start of the first touch counts. A left click below also starts the fade.
            if (Input.GetTouch(0).phase == TouchPhase.Began)
            {
                isRun = true;
            }
        }

        if(Input.GetMouseButtonDown(0))
        {
            isRun = true;
        }
	}
	
}
