using UnityEngine;

public class MainMenuCanvasSetter : MonoBehaviour {

    public Animator glow1;

	// Use this for initialization
	void Start () {
	    // A camera is needed for a Screen Space - Camera canvas, and Camera.main exists only at
	    // runtime in the loaded scene.
	    this.GetComponent<Canvas>().worldCamera = Camera.main;
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
