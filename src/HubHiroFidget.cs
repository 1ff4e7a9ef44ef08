/*
 * Makes an idle character fidget now and then. It waits a random time between the randomizer's two
 * values, then alternates two fidget sprites for fidgetCount half-cycles, then returns to the idle
 * sprite. Both timers start at -1, so the first frame only sets up the first idle wait.
 */
using UnityEngine;
using UnityEngine.UI;

public class HubHiroFidget : MonoBehaviour
{
    public Image target;
    public Sprite idleSprite;
    public Sprite[] fidgetSprites = new Sprite[2];
    public float fidgetDuration = 0.75f;
    public Vector2 fidgetRandomizer = new Vector2(25.0f, 30.0f);
    public int fidgetCount = 5;

    private float idleTimer = -1.0f;
    private float fidgetTimer = -1.0f;

    void Update()
    {
        if(fidgetTimer > 0.0f)
        {
            fidgetTimer -= Time.unscaledDeltaTime;

            // End fidget
            if(fidgetTimer <= 0.0f)
            {
                // Let's idle for a while
                idleTimer = Random.Range(fidgetRandomizer.x, fidgetRandomizer.y);
                target.sprite = idleSprite;
            }
            // Switch sprite
            else
            {
                // Remaining fidget time modulo two durations picks the frame. With a duration of
                // 0.75, 3.0 s left gives 0 and sprite 0, and 2.5 s left gives 1.0 and sprite 1.
                // fidgetSprites needs at least two entries.
                float cycleTime = fidgetTimer % (fidgetDuration * 2.0f);
                target.sprite = (cycleTime < fidgetDuration) ? fidgetSprites[0] : fidgetSprites[1];
            }
        }
        else if(idleTimer > 0.0f)
        {
            idleTimer -= Time.unscaledDeltaTime;

            // Start Fidget
            if(idleTimer <= 0.0f)
            {
                // With the defaults the fidget lasts 5 × 0.75 = 3.75 s.
                fidgetTimer = fidgetCount * fidgetDuration;
            }
        }
        else
        {
            // Initialized
            idleTimer = Random.Range(fidgetRandomizer.x, fidgetRandomizer.y);
            target.sprite = idleSprite;
        }


    }
}
