/*
 * Holds BlackImg for 0.3 seconds, then lowers its alpha at FadeInSpeed per second. That takes
 * about 0.2 seconds at 5, and the object deactivates once the image is transparent.
 */
using UnityEngine;
using UnityEngine.UI;

public class FadeIn : MonoBehaviour {

	public Image BlackImg;
	float deltaTime = 0f;
	public float FadeInSpeed = 5f;
	float alpha = 1f;
	
	// Update is called once per frame
	void Update () {
		deltaTime += Time.deltaTime;
        if (deltaTime > 0.3f)
        {
            alpha -= FadeInSpeed * Time.deltaTime;
            BlackImg.color = new Color(BlackImg.color.r, BlackImg.color.g, BlackImg.color.b, alpha);
            if (alpha <= 0f)
            {
                gameObject.SetActive(false);
            }
        }
	}
}
