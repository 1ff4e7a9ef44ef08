using System;
using UnityEngine;

/// <summary>
/// Drives a value toward a target: each Compute reads both through the getters, turns the error
/// into a rate of change and writes the moved value through the setter.
/// </summary>
public class PID
{
    [Serializable]
    public class InitParams
    {
        public float proportional = 5.0f;
        public float integral = 0.0f;
        public float derivative = 0.0f;
    }

    private float kP;
    private float kI;
    private float kD;
    private Func<float> getValue;
    private Func<float> getTarget;
    private Action<float> setValue;

    private float errorSum;
    private float lastError;
    private bool hasLastError;

    public PID(InitParams gains, Func<float> getValue, Func<float> getTarget, Action<float> setValue)
    {
        Reassign(gains, getValue, getTarget, setValue);
    }

    /// <summary>
    /// The gains are copied, so later edits to the params apply only through another Reassign. A
    /// null argument keeps what was there.
    /// </summary>
    public void Reassign(InitParams gains, Func<float> getValue, Func<float> getTarget, Action<float> setValue)
    {
        if (gains != null)
        {
            kP = gains.proportional;
            kI = gains.integral;
            kD = gains.derivative;
        }
        if (getValue != null) this.getValue = getValue;
        if (getTarget != null) this.getTarget = getTarget;
        if (setValue != null) this.setValue = setValue;
    }

    public void Reset()
    {
        errorSum = 0.0f;
        lastError = 0.0f;
        hasLastError = false;
    }

    /// <summary>
    /// One step over this frame's delta time. The first step after a Reset has no derivative
    /// term. A frame with no time passing changes nothing.
    /// </summary>
    public void Compute()
    {
        float dt = Time.deltaTime;
        if (dt <= 0.0f)
        {
            return;
        }

        float value = getValue();
        float error = getTarget() - value;
        errorSum += error * dt;
        float slope = hasLastError ? (error - lastError) / dt : 0.0f;
        lastError = error;
        hasLastError = true;

        float rate = kP * error + kI * errorSum + kD * slope;
        setValue(value + rate * dt);
    }
}

public static class Maths
{
    /// <summary>
    /// Cubic Bezier through p0 at t = 0 and p3 at t = 1, pulled toward p1 and p2.
    /// </summary>
    public static Vector3 CalculateBezierPoint(float t, Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3)
    {
        float u = 1.0f - t;
        return (u * u * u) * p0 + (3.0f * u * u * t) * p1 + (3.0f * u * t * t) * p2 + (t * t * t) * p3;
    }
}
