/*
 * Drives the falling player. It moves straight down at a normal speed and switches to a faster
 * turbo speed while the mouse button or touch is held, changing trail particles, animation speed
 * and audio with it. Trigger contacts collect gems, score checkpoints and shatter barriers during
 * turbo; any other contact ends the run through Die, which calls GameController.GameOver.
 * startMoving sets the player moving and shows the renderer again, and isAlive gates both input
 * and collisions. CurrentSpeed is read by the scrolling background.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine.Audio;

public class Player : MonoBehaviour
{
    private Rigidbody2D rigidbody2d;

    public GameController gc;

    public ParticleSystem trail;
    public ParticleSystem trail2;
    public ParticleSystem shatters;

    public float speed = 3;
    public float turboSpeed = 5;
    private bool isTurboOn = false;

    /// <summary>
    /// Update and OnTriggerEnter2D do nothing while this is false; startMoving sets it and Die
    /// clears it.
    /// </summary>
    public bool isAlive = false; //we use another variable as gameobject always isAlive in our game

    /// <summary>
    /// Set by startMoving(true): the player starts at turbo speed and Update eases it back to
    /// normal speed.
    /// </summary>
    private bool isSlowingDownAdterStart = false;

    //audio
    private AudioSource audioSrc;

    public AudioMixerSnapshot flightSnapshot;
    public AudioMixerSnapshot silentSnapshot;

    public AudioClip[] flightTurboSound;
    public AudioClip deathSound;

    public bool hasAnimatedTrail = false;
    private float normalEmissionRate;
    private float normalLifetime;
    private float turboEmissionRate;
    private float turbolLifetime;

    /// <summary>
    /// Falling velocity is negative on y, so this returns the magnitude; ScrollingBG divides it by
    /// 12 to scroll the background.
    /// </summary>
    public float CurrentSpeed
    {
        get
        {
            return isTurboOn ? turboSpeed : speed;
        }
    }

    private SkeletonAnimation sAnimation;


    void Start()
    {
        gc = GameObject.Find("GameController").GetComponent<GameController>();

        rigidbody2d = GetComponent<Rigidbody2D>();

        normalEmissionRate = trail.emissionRate;
        normalLifetime = trail.startLifetime;
        // Turbo uses three times the trail's emission rate and lifetime as read from the particle
        // system in Start.
        turboEmissionRate = normalEmissionRate * 3f;
        turbolLifetime = normalLifetime * 3f;

        audioSrc = GetComponent<AudioSource>();

        sAnimation = GetComponent<SkeletonAnimation>();
    }

    void Update()
    {
        //check if game is over
        if (!gc || gc.isGameFinished || !isAlive)
        {
            return;
        }

        if (isSlowingDownAdterStart)
        {
            // Adds 1 unit/s² of upward velocity until the fall is no faster than speed; for
            // example, from -5 with speed 3 this takes about 2 seconds.
            rigidbody2d.velocity += new Vector2(0, 1f * Time.deltaTime);
            if (rigidbody2d.velocity.y >= -this.speed)
            {
                isSlowingDownAdterStart = false;
            }
        }

        //mouse / touch input
        if (!isTurboOn && Input.GetMouseButtonDown(0))
        {
            // Press and release are handled separately; pressing sets the velocity directly and
            // also cancels the post-start easing.
            isTurboOn = true;
            rigidbody2d.velocity = new Vector2(0, -turboSpeed);

            if (!hasAnimatedTrail)
            {
                trail.emissionRate = turboEmissionRate;
                trail.startLifetime = turbolLifetime;
            }

            sAnimation.timeScale = 2;

            isSlowingDownAdterStart = false;

            flightSnapshot.TransitionTo(.05f);
            // Each turbo press plays a random clip from flightTurboSound; integer Random.Range
            // excludes the upper bound, so every index is valid as long as the array is non-empty.
            audioSrc.clip = flightTurboSound[UnityEngine.Random.Range(0, flightTurboSound.Length)];
            audioSrc.Play();
        }
        if (isTurboOn && Input.GetMouseButtonUp(0))
        {
            isTurboOn = false;
            rigidbody2d.velocity = new Vector2(0, -speed);

            if (!hasAnimatedTrail)
            {
                trail.emissionRate = normalEmissionRate;
                trail.startLifetime = normalLifetime;
            }

            sAnimation.timeScale = 1f;

            // Release fades to the silent snapshot over 0.3 s instead of stopping the clip.
            silentSnapshot.TransitionTo(0.3f);
        }
    }

    //in ipad we have to disable/enable gameobject -> this will save it's position
    public void startMoving(bool fromTurboToNormal = false)
    {
        isAlive = true;
        SetTrailEnabled(true);

        // Turbo is reset here even when restarting at turbo speed, so the button has to be pressed
        // again to re-enter turbo.
        isTurboOn = false;

        if (!fromTurboToNormal)
        {
            GetComponent<Rigidbody2D>().velocity = new Vector2(0, -speed);
            isSlowingDownAdterStart = false;
        }
        else
        {
            GetComponent<Rigidbody2D>().velocity = new Vector2(0, -turboSpeed);
            isSlowingDownAdterStart = true;
        }

        if (GetComponent<SpriteRenderer>())
        {
            GetComponent<SpriteRenderer>().enabled = true;
        }
        else
        {
            GetComponent<Renderer>().enabled = true;
        }

        // Clears shatter particles left over from the previous Die.
        shatters.Clear();
    }

    public void slowDown(bool restore = false)
    {
        if (!isAlive)
        {
            return;
        }

        float newSpeed;
        if (isTurboOn)
        {
            newSpeed = turboSpeed;
        }
        else
        {
            newSpeed = speed;
        }

        if (!restore)
        {
            // Slow-down is a third of the current mode's speed, for example 3 → 1 normally or 5 →
            // about 1.67 in turbo; restore sets the full speed again.
            newSpeed /= 3;
        }

        rigidbody2d.velocity = new Vector2(0, -newSpeed);
    }

    private void getCoin(GameObject obj)
    {
        gc.CoinCollectedLastSession++;

        // The coin's "Death" animation plays for one second before the coin is destroyed.
        StartCoroutine(animthendestroy(obj));

        obj.GetComponent<AudioSource>().Play();
    }

    private IEnumerator animthendestroy(GameObject obj)
    {
        obj.GetComponent<SkeletonAnimation>().state.SetAnimation(0, "Death", false);
        yield return new WaitForSeconds(1);

        Destroy(obj);
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (!isAlive)
        {
            return;
        }

        // Checks run in order: gems, checkpoints, then barriers hit during turbo; anything else
        // not tagged Background, including a barrier hit without turbo, kills the player.
        if (other.tag == "Gem")
        {
            getCoin(other.gameObject);
        }
        else if (other.tag == "CheckPoints")
        {
            gc.incScore();
        }
        else if (other.name.StartsWith("Barrier") && isTurboOn)
        {
            ParticleSystem p = other.GetComponentInChildren<ParticleSystem>();
            p.Play();
            // The barrier is hidden and its particles and sound play, but it is not destroyed
            // here.
            other.GetComponent<Renderer>().enabled = false;
            other.GetComponent<AudioSource>().Play();
        }
        else if (other.tag != "Background")
        {
            Die();
        }
    }

    public void Die()
    {
        isAlive = false;
        // Velocity is zeroed and the renderer hidden, so only the shatter particles stay visible.
        rigidbody2d.velocity = Vector2.zero;

        SetTrailEnabled(false);

        flightSnapshot.TransitionTo(.0f);
        shatters.Play();
        gc.GameOver();

        if (GetComponent<SpriteRenderer>())
        {
            GetComponent<SpriteRenderer>().enabled = false;
        }
        else
        {
            GetComponent<Renderer>().enabled = false;
        }

        audioSrc.Stop();
        // Stop cuts off any turbo clip first, and PlayOneShot plays the death sound without
        // replacing audioSrc.clip.
        audioSrc.PlayOneShot(deathSound);
    }

    public void SetTrailEnabled(bool value = true)
    {
        // Animated trails are left untouched, just as the turbo branch in Update skips them.
        if (hasAnimatedTrail)
        {
            return;
        }

        trail.enableEmission = value;
        trail2.enableEmission = value;
    }
}
