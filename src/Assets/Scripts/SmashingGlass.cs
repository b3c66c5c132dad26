/*
 * Moves the object to z = 0, plays its animation clip once, then moves it to z = -20 when the clip
 * ends.
 */
using System.Collections;
using UnityEngine;

public class SmashingGlass : MonoBehaviour
{
    public void Animate()
    {
        StartCoroutine(Go());
    }

    private IEnumerator Go()
    {
        transform.position = new Vector3(transform.position.x, transform.position.y, 0);
        animation.Play(animation.clip.name);
        // Waiting the clip's length delays the move back until playback is over.
        yield return new WaitForSeconds(animation.clip.length);
        transform.position = new Vector3(transform.position.x, transform.position.y, -20);
    }
}
