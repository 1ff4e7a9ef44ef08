using UnityEngine;

/// <summary>
/// Shakes the object it sits on around its rest position for a while, then puts it back.
/// </summary>
public class Screenshake : MonoBehaviour
{
    public enum ShakeDir { HORIZONTAL, VERTICAL, RAND }

    private ShakeDir dir;
    private float magnitude;
    private float timer;
    private Vector3 restPos;

    /// <summary>
    /// Does nothing without a main camera. The camera gets a Screenshake on first use.
    /// </summary>
    public static void ShakeMain(ShakeDir dir, float magnitude, float duration)
    {
        Camera cam = Camera.main;
        if (cam == null)
        {
            return;
        }
        Screenshake shake = cam.GetComponent<Screenshake>();
        if (shake == null)
        {
            shake = cam.gameObject.AddComponent<Screenshake>();
        }
        shake.Shake(dir, magnitude, duration);
    }

    /// <summary>
    /// The first offset is applied at once, so even a shake shorter than a frame is seen. A shake
    /// started during another keeps the first rest position.
    /// </summary>
    public void Shake(ShakeDir dir, float magnitude, float duration)
    {
        if (timer <= 0.0f)
        {
            restPos = transform.localPosition;
        }
        this.dir = dir;
        this.magnitude = magnitude;
        timer = duration;
        Offset();
    }

    private void Offset()
    {
        Vector3 offset = new Vector3(Random.Range(-1.0f, 1.0f), Random.Range(-1.0f, 1.0f), 0.0f);
        if (dir == ShakeDir.HORIZONTAL)
        {
            offset.y = 0.0f;
        }
        else if (dir == ShakeDir.VERTICAL)
        {
            offset.x = 0.0f;
        }
        transform.localPosition = restPos + offset * magnitude;
    }

    private void Update()
    {
        if (timer <= 0.0f)
        {
            return;
        }
        timer -= Time.deltaTime;
        if (timer <= 0.0f)
        {
            transform.localPosition = restPos;
        }
        else
        {
            Offset();
        }
    }
}
