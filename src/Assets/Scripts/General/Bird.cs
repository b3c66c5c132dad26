/*
 * Launches a bird toward a crash point and keeps it facing the way it flies. Go sets X and Z
 * speeds so that the bird covers the given offsets in flyTime, and a Y speed that allows for
 * gravity. FixedUpdate then turns the bird each step until it drops below y = -1, at which point
 * Main removes it.
 */
using UnityEngine;

public class Bird : Goable
{
    private GameObject _crashScreen;
    private float _flyTime;
    private float _crashX;
    private float _crashY;
    private float _distanceToScreen;
    public float CorrectionX;
    public float CorrectionY;
    public float CorrectionZ;

    public override void Go(float crashX, float crashY, float flyTime, float distanceToScreen)
    {
        _flyTime = flyTime;
        _crashX = crashX;
        _crashY = crashY;
        _distanceToScreen = distanceToScreen;
        var velocityX = (_crashX - transform.position.x) / _flyTime;
        var velocityY = CalculateVelocityY(_crashY);
        var velocityZ = _distanceToScreen / _flyTime;

        //Animation
        animation.Play("fly");
        var trailRenderer = transform.Find("BirdTrail").GetComponent<TrailRenderer>();
        trailRenderer.time = 1.5f;
        trailRenderer.enabled = true;
        rigidbody.isKinematic = false;
        rigidbody.useGravity = true;
        rigidbody.velocity = new Vector3(velocityX, velocityY, velocityZ);
        audio.PlayIfShould();
    }

    void Awake()
    {
    }

    void Start()
    {
        transform.Rotate(CorrectionX, CorrectionY, CorrectionZ);
    }

    void FixedUpdate()
    {
        // Gravity is only on after Go, so an idle bird is skipped.
        if (!rigidbody.useGravity) return;

        if (transform.position.y < -1f)
        {
            var main = GameObject.FindGameObjectWithTag(Constants.Tags.MainCamera).GetComponent<Main>();
            main.KillTheBird(gameObject);
            return;
        }

        // Setting forward overwrites the whole rotation, so the correction from Start must be
        // reapplied after it on every step.
        var lookAt = rigidbody.velocity;
        lookAt.y = 0;
        transform.forward = lookAt;
        Rotate();
    }

    void Rotate()
    {
        transform.Rotate(CorrectionX, CorrectionY, CorrectionZ);
    }

    private float CalculateVelocityY(float y)
    {
        // Solves y = v·t − g·t²/2 for v. With gravity −9.81, t = 1 and y = 2, v = 4.905 + 2 =
        // 6.905, so the bird is 2 units above its start after one second.
        return -Physics.gravity.y * _flyTime / 2 + y / _flyTime;
    }

    void Reset()
    {
        transform.position = new Vector3(0f, -1f, 0.5f);
    }
}
