using UnityEngine;

/// <summary>
/// Class for user screens, the main purpose of the class is to handle collisions with birds
/// </summary>
public class UserScreen : MonoBehaviour
{
    public GameObject GlassCrashPrefab; /// Particle object on destroying the screen
    public AudioClip CrashScreenSound; /// Sound for destroying the screen

    /// <summary>
    /// Called when this collider/rigidbody has begun touching another rigidbody/collider.
    /// </summary>
    /// <param name="collision">Information about the collision.</param>
    private void OnCollisionEnter(Collision collision)
    {
        // Only birds break the screen. Other bodies are ignored.
        if (collision.gameObject.tag != Constants.Tags.Bird) return;

        var position = collision.transform.position;
        // The crash effect appears at the bird's x and y, but on the screen's own plane.
        position.z = transform.position.z;
        Instantiate(GlassCrashPrefab, position, Quaternion.identity);
        // Main is looked up through the MainCamera tag on each hit, so that camera must carry a
        // Main component.
        var main = GameObject.FindGameObjectWithTag(Constants.Tags.MainCamera).GetComponent<Main>();
        main.IncFalls();
        // Feathers are spawned from the bird before KillTheBird is called on it.
        main.RunFeathers(collision.gameObject);
        main.KillTheBird(collision.gameObject);
        Common.PlaySound(CrashScreenSound, collision.transform.position);
    }

    /// <summary>
    /// OnTriggerEnter is called when the Collider other enters the trigger.
    /// </summary>
    /// <param name="collider">The other Collider involved in this collision.</param>
    private void OnTriggerEnter(Collider collider)
    {
        // Same handling as OnCollisionEnter, so birds are caught whether the screen collider is
        // solid or a trigger.
        if (collider.gameObject.tag != Constants.Tags.Bird) return;

        var position = collider.transform.position;
        position.z = transform.position.z;
        Instantiate(GlassCrashPrefab, position, Quaternion.identity);
        var main = GameObject.FindGameObjectWithTag(Constants.Tags.MainCamera).GetComponent<Main>();
        main.IncFalls();
        main.RunFeathers(collider.gameObject);
        main.KillTheBird(collider.gameObject);
        Common.PlaySound(CrashScreenSound, collider.transform.position);
    }
}
