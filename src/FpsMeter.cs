/*
 * Writes the current frame rate and the seconds since the last key or touch to the attached Text
 * each frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class FpsMeter : MonoBehaviour {

    private Text text;
    private float lastInputTime;

    void Start()
    {
        text = GetComponent<Text>();
    }

	void Update () {

        if (Input.anyKey || Input.touchCount > 0)
        {
            lastInputTime = Time.time;
        }
        // A frame delta of 0.02 seconds shows 50.
        text.text = 1f / Time.deltaTime + " : " + (Time.time - lastInputTime);
    }
}
