/*
 * Screens narrower than 9:16 get width matching (0); all others get height matching (1).
 */
using UnityEngine;
using UnityEngine.UI;

public class CanvasResizer : MonoBehaviour {

	CanvasScaler cs;

	private void Awake(){
		cs = GetComponent<CanvasScaler> ();
		Debug.Log (Camera.main.aspect + " asdf " + 9f/16f + " a " + 0.4864865f);
		if(Camera.main.aspect < (9f/16f) ){
			cs.matchWidthOrHeight = 0f;
		}else{
			cs.matchWidthOrHeight = 1f;
		}

	}
}
