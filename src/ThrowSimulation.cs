using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ThrowSimulation : MonoBehaviour
{
    public Transform Target, Projectile;
    private Transform myTransform;
    public float firingAngle = 75f;
    public float gravity = 9.8f;

    void Awake()
    {
        myTransform = transform;
    }

    void Start()
    {
        StartCoroutine(SimulateProjectile());
    }

    /// <summary>
    /// Moves the projectile along a parabolic arc to Target after a delay of 1.5 s.
    /// </summary>
    IEnumerator SimulateProjectile()
    {
        // Short delay added before Projectile is thrown
        yield return new WaitForSeconds(1.5f);

        Projectile.position = myTransform.position + new Vector3(0, 0.0f, 0);
        // Calculate distance to target
        float target_Distance = Vector3.Distance(Projectile.position, Target.position);
        // The throw heads for the target, whichever way it lies.
        Vector3 toTarget = (Target.position - Projectile.position) / target_Distance;

        // Calculate the velocity needed to throw the object to the target at specified angle.
        float projectile_Velocity = target_Distance / (Mathf.Sin(2 * firingAngle * Mathf.Deg2Rad) / gravity);

        // Extract the X  Y componenent of the velocity
        float Vx = Mathf.Sqrt(projectile_Velocity) * Mathf.Cos(firingAngle * Mathf.Deg2Rad);
        float Vy = Mathf.Sqrt(projectile_Velocity) * Mathf.Sin(firingAngle * Mathf.Deg2Rad);

        // Calculate flight time.
        float flightDuration = target_Distance / Vx;

        float elapse_time = 0;

        while (elapse_time < flightDuration)
        {
            // Vx carries the projectile toward the target and Vy along world y, so the arc lies in
            // the vertical plane through the target.
            Projectile.position += toTarget * (Vx * Time.deltaTime) + new Vector3(0, (Vy - (gravity * elapse_time)) * Time.deltaTime, 0);
            
            elapse_time += Time.deltaTime;

            yield return null;
        }
    }
}
