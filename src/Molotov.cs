/*
 * Flies a thrown molotov along a ballistic arc to a target point, then sets fire to nearby zombies
 * when it lands. SetTargetPoint picks a launch speed and elevation that reach the target's
 * horizontal distance. Update then applies gravity each frame, spins the bottle and keeps a wick
 * particle emitter just above it. Reaching y = 0 snaps it to the ground and triggers Explode.
 * Explode burns each zombie within 5 horizontal units that is not hidden behind an obstacle, and
 * the bottle and wick are then destroyed.
 */
using System;
using UnityEngine;

public class Molotov : MonoBehaviour
{
    public GameObject molotovParticleEmitterPrefab;
    public GameObject molotovWickParticleEmitterPrefab;

    Vector3 velocity;

    GameObject wickEmitter;

    // Use this for initialization
    void Start()
    {
        wickEmitter = Instantiate(molotovWickParticleEmitterPrefab) as GameObject;
    }

    // Update is called once per frame
    void Update()
    {
        // If we've touched the ground, end.
        if (transform.position.y <= 0)
        {
            transform.position = new Vector3(transform.position.x, 0, transform.position.z);
            Explode();
            Destroy(gameObject);
            Destroy(wickEmitter);
        }
        else
        {
            // Until SetTargetPoint sets a velocity the bottle hangs still. Velocity gets gravity
            // before it moves the position each frame.
            if (velocity.sqrMagnitude != 0)
            {
                velocity.y -= 9.8F * Time.deltaTime;
                transform.position = new Vector3(transform.position.x + velocity.x * Time.deltaTime,
                                                 transform.position.y + velocity.y * Time.deltaTime,
                                                 transform.position.z + velocity.z * Time.deltaTime);

                // Spins 300 degrees per second around the camera's view axis, so the bottle
                // tumbles on screen.
                transform.RotateAround(transform.position, Camera.main.transform.forward, 300 * Time.deltaTime);
            }

            wickEmitter.transform.position = transform.position + transform.up * 0.1F;
        }
    }

    /// <summary>
    /// Solves the flat-ground launch angle tan θ = (v² ± √(v⁴ − g²r²)) / (g·r) with g negative. For
    /// r = 3 and v = 6, the root is √(1296 − 864.36) ≈ 20.78 and gr = −29.4. That gives about
    /// −62.6° and −27.4°, and the larger magnitude, −62.6°, is kept.
    /// </summary>
    public void SetTargetPoint(Vector3 targetPoint)
    {
        Vector3 toTarget = targetPoint - transform.position;
        toTarget.y = 0;

        float r = toTarget.magnitude;
        float v = 6.0F;

        float powerAngle = -2*Mathf.PI;
        int numSetbacks = 0;
        // Starting at −2π forces the first pass. A real Atan result lies within ±π/2, so the loop
        // only repeats on NaN, which happens when the target is out of reach. For example, r = 5
        // needs v⁴ ≥ 2401, but v = 6 gives only 1296.
        while (powerAngle < -Mathf.PI || Single.IsNaN(powerAngle))
        {
            float vSq = v * v;
            float v4 = v * v * v * v;
            float g = -9.8F;
            float gr = g * r;

            float numerator = vSq + Mathf.Sqrt(v4 - g * (gr * r));

            float ang1 = Mathf.Atan(numerator / gr);
            float ang2 = Mathf.Atan((vSq - Mathf.Sqrt(v4 - g * (gr * r))) / gr);
            powerAngle = (Mathf.Abs(ang1) > Mathf.Abs(ang2)) ? ang1 : ang2;

            if (Single.IsNaN(powerAngle))
            {
                // Each retry raises the speed by half (6, then 9, which reaches r = 5). After 8
                // retries the angle is forced to −90° with the speed left at 6 × 1.5⁸ ≈ 154.
                v *= 1.5F;
                if (++numSetbacks == 8)
                {
                    powerAngle = -Mathf.PI / 2;
                }
            }
        }

        powerAngle *= Mathf.Rad2Deg;

        Vector3 unitVector = toTarget.normalized;
        // The side axis is the horizontal direction turned 90° about up. Rotating the horizontal
        // direction about it by powerAngle tilts it into the launch elevation.
        Quaternion rot = Quaternion.AngleAxis(90, Vector3.up);
        Vector3 side = rot * unitVector;
        Quaternion rot2 = Quaternion.AngleAxis(powerAngle, side);
        velocity = rot2 * unitVector;
        velocity *= v;
    }

    void Explode()
    {
        Globals.Instance.PlayMolotovExplodeClip();

        Instantiate(molotovParticleEmitterPrefab, transform.position, Quaternion.identity);

        foreach (Zombie zombie in DefenseModeGlobals.Instance.Zombies)
        {
            Vector3 offset = zombie.transform.position - transform.position;
            offset.y = 0;

            // The distance check is horizontal only; a squared distance of 25 means 5 units.
            if (offset.sqrMagnitude <= 25)
            {
                RaycastHit raycastHit = new RaycastHit();

                // The ray runs from the blast to the zombie at its targetHeight and is limited to
                // that distance, so only obstacles in between can block the fire.
                Vector3 collideUnitVector = zombie.transform.position;
                collideUnitVector.y = zombie.targetHeight;
                collideUnitVector -= transform.position;
                float dist = collideUnitVector.magnitude;
                collideUnitVector = collideUnitVector.normalized;
                Ray ray = new Ray(transform.position, collideUnitVector);

                // Zombies that are already burning are skipped, so each one is scored once.
                if (!Physics.Raycast(ray, out raycastHit, dist, DefenseModeGlobals.LayerMaskObstacle) && !zombie.isBurning)
                {
                    zombie.isBurning = true;
                    Globals.Instance.ScoreManager.HandleZombieBurned();
                }
            }
        }
    }
}
