/*
 * Keeps a particle system animating while the game is paused: each frame it measures real elapsed
 * time, and when timeScale is 0 it advances the system by that amount itself, without children or
 * restarting.
 */
using UnityEngine;

[RequireComponent (typeof(ParticleSystem))]
public class UnpauseParticleSystem : MonoBehaviour
{
    private float _timeAtLastFrame;
    private ParticleSystem _particleSystem;
    private float _deltaTime;

    public void Awake()
    {
        _timeAtLastFrame = Time.realtimeSinceStartup;
        _particleSystem = gameObject.GetComponent<ParticleSystem>();
    }

    public void Update()
    {
        _deltaTime = Time.realtimeSinceStartup - _timeAtLastFrame;
        _timeAtLastFrame = Time.realtimeSinceStartup;
        if (Time.timeScale == 0.0f)
        {
            _particleSystem.Simulate(_deltaTime, false, false);
            _particleSystem.Play ();
        }
    }
}
