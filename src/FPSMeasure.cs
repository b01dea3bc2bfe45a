/*
 * Counts the frames in each second of game time and writes the count as an FPS reading to a Text
 * on the same object.
 */
using UnityEngine;

public class FPSMeasure : MonoBehaviour {

    private int frameCount = 0;
    private float nextTime;
    private UnityEngine.UI.Text fpsText;

	// Use this for initialization
	void Start () {
	
        nextTime = Time.time + 1.0f;

        this.fpsText = this.gameObject.GetComponent<UnityEngine.UI.Text>();

	}

    void Update()
    {

        this.frameCount++;

        if (Time.time >= nextTime)
        {

            if (this.fpsText != null)
            {
                this.fpsText.text = "FPS " + frameCount;
            }

            //初期化
            frameCount = 0;
            // Advancing nextTime by one, not resetting it from Time.time, keeps the windows
            // aligned after a late frame.
            nextTime += 1.0f;

        }

    }
}
