/*
 * Loads the Start scene in the background with activation held back. Meanwhile it fades BlackImg's
 * alpha from 0 up to 1 and back down, then lets the loaded scene activate.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
public class EntryScene : MonoBehaviour {

	private bool FadeIn = true;
	public float FadeInSpeed = 0.5f;
	public float FadeOutSpeed = 1f;
	AsyncOperation AsyncOpertion;
	float DeltaTime = 0;
	float Alpha = 0;
	bool StartSplash;

	public Image BlackImg;
	// Use this for initialization
	void Start ()
	{
		AsyncOpertion = SceneManager.LoadSceneAsync("Start");
        // Keeps the scene from switching until the fade ends, even after loading completes.
        AsyncOpertion.allowSceneActivation = false;

		StartSplash = true;
	}


	// Update is called once per frame
	void Update()
	{
		if (!StartSplash)
			return;
		

		DeltaTime += Time.deltaTime;


		//fade in... alpha value 1을 향해 일정 시간동안 증가, 일정값에 도달하면 fade out으로 전환
		if (FadeIn) {
            // At 0.5 per second each leg takes about two seconds. The fade-out leg below uses the
            // same rate.
            Alpha += (FadeInSpeed * Time.deltaTime);
                BlackImg.color = new Color(BlackImg.color.r, BlackImg.color.g, BlackImg.color.b, Alpha);
                if (Alpha >= 1f) {

                    FadeIn = false;
                }
		}     

		//fade out
		else {
            Alpha -= (FadeInSpeed * Time.deltaTime);
                BlackImg.color = new Color(BlackImg.color.r, BlackImg.color.g, BlackImg.color.b, Alpha);
            if (Alpha <= 0f)
            {
                StartSplash = false;
                // Releases the held scene, and StartSplash false stops further updates.
                AsyncOpertion.allowSceneActivation = true;
            }
		}

	}
}
