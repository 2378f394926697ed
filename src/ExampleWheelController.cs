/*
 * Spins a rigidbody wheel around its local X axis with the arrow keys and feeds its spin rate to a
 * material property for viewing motion vectors. Up takes priority when both keys are held.
 */
using System;
using UnityEngine;
using UnityEngine.PostProcessing;

public class ExampleWheelController: MonoBehaviour
{
    // String constant caching
    static class Uniforms
    {
        internal static readonly int _MotionAmount = Shader.PropertyToID("_MotionAmount");
    }

    public float acceleration;
    public Renderer motionVectorRenderer;
    Rigidbody m_Rigidbody;

    void Start()
    {
        m_Rigidbody = GetComponent<Rigidbody>();
        // Raises the angular velocity cap to 100 rad/s so the wheel can keep speeding up.
        m_Rigidbody.maxAngularVelocity = 100.0f;
    }

    void Update()
    {
        if (Input.GetKey(KeyCode.UpArrow))
        {
            m_Rigidbody.AddRelativeTorque(new Vector3(-1f * acceleration, 0, 0), ForceMode.Acceleration);
        }
        else if (Input.GetKey(KeyCode.DownArrow))
        {
            m_Rigidbody.AddRelativeTorque(new Vector3(1f * acceleration, 0, 0), ForceMode.Acceleration);
        }

        // Maps spin to a shader amount: an angular velocity x of -20 gives 0.2, which passes the
        // clamp, while -40 gives 0.4, clamped to 0.25.
        var amount = -m_Rigidbody.angularVelocity.x / 100.0f;

        if (motionVectorRenderer)
        {
            // Setup shader properties to debug motion vectors
            motionVectorRenderer.material.SetFloat(Uniforms._MotionAmount, Mathf.Clamp(amount, -0.25f, 0.25f));
        }
    }
}
