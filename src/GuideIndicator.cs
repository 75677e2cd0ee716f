using UnityEngine;

public class GuideIndicator : MonoBehaviour {

    public int Id = 0;
    public GuideController Controller;

    // Use this for initialization
    void Start () {
		
	}

    // Update is called once per frame
    void Update () {
		
	}

    public void OnPressed() {
        Controller.OnIndicatorPressed(Id);
    }
}
