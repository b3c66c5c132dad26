/*
 * Picks a random material from Materials when the object awakens.
 */
using UnityEngine;

public class GlassCrash : MonoBehaviour
{
    public Material[] Materials;

    private void Awake()
    {
        renderer.material = Materials[Random.Range(0, Materials.Length)];
    }
}
