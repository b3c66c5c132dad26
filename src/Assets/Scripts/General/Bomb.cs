/*
 * Throws a bomb toward a crash point with a random tumble and plays its sound twice. Go starts the
 * physics and the sound coroutine. FixedUpdate spins the bomb, adds extra vertical force and calls
 * StopBomb once it drops below y = -0.5.
 */
using System.Collections;
using UnityEngine;

public class Bomb : Goable
{
    private float _flyTime;
    private float _crashX;
    private float _crashY;
    private float angleX;
    private float angleY;
    private float angleZ;
    private float _distanceToScreen = 20;

    public override void Go(float crashX, float crashY, float flyTime, float distanceToScreen)
    {
        _flyTime = flyTime;
        _crashX = crashX;
        _crashY = crashY;
        _distanceToScreen = distanceToScreen;
        rigidbody.isKinematic = false;
        rigidbody.useGravity = true;
        var velocityX = (_crashX - transform.position.x) / (_flyTime + Time.deltaTime);
        var velocityY = CalculateVelocityY(_crashY);
        // This is half of what Bird uses, so in flyTime the bomb covers only half of
        // distanceToScreen.
        var velocityZ = _distanceToScreen / _flyTime / 2;
        // Integer Random.Range, so each spin rate is a whole number from 0 to 179 degrees per
        // second.
        angleX = Random.Range(0, 180);
        angleY = Random.Range(0, 180);
        angleZ = Random.Range(0, 180);
        rigidbody.velocity = new Vector3(velocityX, velocityY, velocityZ);
        StartCoroutine(PlayAudioTwice());
    }

    private IEnumerator PlayAudioTwice()
    {
        audio.PlayIfShould();
        // Waits one clip length so the second play starts after the first ends.
        yield return new WaitForSeconds(audio.clip.length);
        audio.PlayIfShould();
    }

    void FixedUpdate()
    {
        if (!rigidbody.useGravity) return;

        gameObject.transform.Rotate(angleX * Time.deltaTime, angleY * Time.deltaTime, angleZ * Time.deltaTime);
        // A light lift while rising faster than 0.5 and a stronger pull once slowing or falling.
        // Because of these forces, the path differs from the one CalculateVelocityY solved for.
        if (rigidbody.velocity.y > 0.5)
        {
            rigidbody.AddForce(0, 1.3f, 0);
        }
        else
        {
            rigidbody.AddForce(0, -4, 0);
        }

        if (transform.position.y < -0.5)
        {
            StopBomb();
        }
    }

    public void StopBomb()
    {
        // With gravity off, FixedUpdate skips the bomb until Go runs again.
        rigidbody.useGravity = false;
        rigidbody.isKinematic = true;
        transform.position = new Vector3(0, -5, 0);
        transform.rotation = Quaternion.identity;
    }

    private float CalculateVelocityY(float y)
    {
        return -Physics.gravity.y * _flyTime / 2 + y / _flyTime;
    }

    void Reset()
    {
        _distanceToScreen = 20;
        transform.position = new Vector3(0, -1f, 0.5f);
    }
}
