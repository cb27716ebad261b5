/*
 * Restarts a particle effect on every fourth press.
 */
using UnityEngine;

public class TitleCookies : MonoBehaviour {

    
    private int downCounter = 0;
    public ParticleSystem particles;

    public void OnPoinerDown()
    {
        if (downCounter > 3)
        {
            downCounter = 0;
        }

        // Fires at count 3; the following press resets it, giving presses 4, 8, 12.
        if (downCounter == 3)
        {
            particles.Stop();
            particles.Play();
        }

        downCounter++;
    }
}
