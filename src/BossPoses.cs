/*
 * Drives a boss character's poses by activating one sprite GameObject at a time and firing its
 * events. Update dispatches on state: Start cycles idle poses until the belt reports garbage,
 * Trash escalates through mad poses as garbage grows, and the stamp states wait out stampTimer
 * before switching to yelling or walking away. The stamp itself is run by StampSequenceThread, a
 * coroutine started from outside, which sets the stamp states and arms the timer. Nearly every
 * switch calls ResetSprites or ResetSpritesFor first, so only the new pose stays active.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using GameStates;

public class BossPoses : MonoBehaviour
{
    public enum BossState
    {
        Start,
        Trash,
        Rummage,
        GoodStamp,
        GreatStamp,
        BadStamp,
        WalkAway,
        Yelling
    }

    [System.Serializable]
    public struct BossMapIdle
    {
        public GameObject target;
        public UnityEvent OnSpriteReveal;
        public UnityEvent OnSpriteShow;
    }

    [System.Serializable]
    public struct BossPair
    {
        public GameObject target;
        public UnityEvent OnSpriteReveal;
    }

    public IGResults results;
    public BossMapIdle[] idleSprites = new BossMapIdle[0];
    public BossPair[] madSprites = new BossPair[0];

    public BossPair[] goodStampSprites = new BossPair[2];
    public BossPair[] greatStampSprites = new BossPair[2];
    public BossPair[] badStampSprites = new BossPair[2];
    public BossPair[] walkAwaySprites = new BossPair[2];

    public BossPair rummageSprite;
    public BossPair yellingSprite;

    public float idleDelay = 4.0f;
    public float rummageDelay = 0.1f;
    public float windUpDelay = 0.2f;
    public float stampDelay = 0.2f;

    private int idlePointer = 0;
    private float idleTimer = 0.0f;
    private float stampTimer = 0.0f;
    private int trashCounter = 0;
    private int maxMistakes = -1;

    [SerializeField, ShowOnly] private BossState state = BossState.Start;

    /// <summary>
    /// idleSprites needs at least one entry here; this first idle pose fires its reveal event,
    /// while later cycles fire the show event instead.
    /// </summary>
    private void OnEnable()
    {
        state = BossState.Start;
        idleTimer = idleDelay;
        stampTimer = -1.0f;
        idlePointer = Random.Range(0, idleSprites.Length);
        ShowSprite(idleSprites[idlePointer], true);
        trashCounter = 0;
        maxMistakes = -1;
    }

    private void OnDisable()
    {
        ResetSprites();
    }

    /// <summary>
    /// Deactivates each target in the array and skips empty slots; the two overloads differ only in
    /// element type.
    /// </summary>
    private void ResetSpritesFor(ref BossMapIdle[] pairs)
    {
        for (int i = 0; i < pairs.Length; ++i)
        {
            if (pairs[i].target)
            {
                pairs[i].target.SetActive(false);
            }
        }
    }

    private void ResetSpritesFor(ref BossPair[] pairs)
    {
        for (int i = 0; i < pairs.Length; ++i)
        {
            if (pairs[i].target)
            {
                pairs[i].target.SetActive(false);
            }
        }
    }

    void ResetSprites()
    {
        ResetSpritesFor(ref idleSprites);
        ResetSpritesFor(ref madSprites);
        ResetSpritesFor(ref goodStampSprites);
        ResetSpritesFor(ref greatStampSprites);
        ResetSpritesFor(ref badStampSprites);
        ResetSpritesFor(ref walkAwaySprites);
        if (rummageSprite.target != null)
        {
            rummageSprite.target.SetActive(false);
        }
        if (yellingSprite.target != null)
        {
            yellingSprite.target.SetActive(false);
        }
    }

    /// <summary>
    /// Activates the pose if needed and fires OnSpriteReveal on every call, even when the target is
    /// null or already shown.
    /// </summary>
    void ShowSprite(BossPair pair)
    {
        if(pair.target != null && !pair.target.activeSelf)
        {
            pair.target.SetActive(true);
        }
        pair.OnSpriteReveal.Invoke();
    }

    void ShowSprite(BossMapIdle idle, bool reveal)
    {
        if (idle.target != null && !idle.target.activeSelf)
        {
            idle.target.SetActive(true);
        }
        if (reveal)
        {
            idle.OnSpriteReveal.Invoke();
        }
        else
        {
            idle.OnSpriteShow.Invoke();
        }
    }

    /// <summary>
    /// Winners first see the rummage pose for rummageDelay. Everyone then sees a wind-up pose
    /// (element 0), and after windUpDelay the matching stamp pose (element 1), with stampTimer
    /// armed so UpdateStamp takes over. Each stamp array needs two entries.
    /// </summary>
    public IEnumerator StampSequenceThread()
    {
        if (results.DidIWin())
        {
            ResetSprites();
            state = BossState.Rummage;
            ShowSprite(rummageSprite);
            yield return new WaitForSeconds(rummageDelay);
        }
        // Keeps UpdateStamp idle during the wind-up, because the stamp states are set before the
        // timer is armed.
        stampTimer = -1.0f;
        ResetSprites();

        if (results.DidIWin())
        {
            // A rating of 1 or more earns the great stamp; any lower winning rating earns the good
            // one.
            if (results.HowWasMyPlaying() >= 1.0f)
            {
                state = BossState.GreatStamp;
                ShowSprite(greatStampSprites[0]);
            }
            else
            {
                state = BossState.GoodStamp;
                ShowSprite(goodStampSprites[0]);
            }
        }
        else
        {
            state = BossState.BadStamp;
            ShowSprite(badStampSprites[0]);
        }
        yield return new WaitForSeconds(windUpDelay);
        stampTimer = stampDelay;
        ResetSprites();
        switch (state)
        {
            case BossState.GreatStamp:
                ShowSprite(greatStampSprites[1]);
                break;
            case BossState.GoodStamp:
                ShowSprite(goodStampSprites[1]);
                break;
            // Only BadStamp reaches the default branch, since the state was set to one of three
            // stamp states just above.
            default:
                ShowSprite(badStampSprites[1]);
                break;
        }
    }

    /// <summary>
    /// Shows the second mad pose without changing state; with fewer than two mad poses it does
    /// nothing.
    /// </summary>
    public void SetBadSprites()
    {
        if(madSprites.Length < 2)
        {
            return;
        }
        
        ResetSprites();
        ShowSprite(madSprites[1]);
    }

    private void UpdateStart()
    {
        //do cycle.
        idleTimer -= Time.unscaledDeltaTime;
        if(idleTimer < 0.0f)
        {
            idleTimer = idleDelay;
            ResetSpritesFor(ref idleSprites);
            // Steps forward by 1 to Length-2 places (the int upper bound of Random.Range is
            // exclusive), so the current pose never repeats. With 4 poses at index 3, a step of 2
            // gives index 1. With 2 poses the step is always 1, so the poses alternate.
            idlePointer = (idlePointer + Random.Range(1, idleSprites.Length-1)) % idleSprites.Length;
            ShowSprite(idleSprites[idlePointer], false);
        }

        //if trash, do mad.
        if (results != null && results.belt != null && results.belt.GarbageCount > 0)
        {
            ResetSpritesFor(ref idleSprites);
            ShowSprite(madSprites[0]);
            state = BossState.Trash;
        }
    }

    private void UpdateTrash()
    {
        // Reacts only when the garbage count differs from the last count seen.
        if (trashCounter != results.belt.GarbageCount)
        {
            trashCounter = results.belt.GarbageCount;
            if (results != null)
            {
                // maxMistakes is worked out once per enable as the slack between each widget's max
                // count and its quota limit. The second widget is added only when it has a
                // terminal.
                if (maxMistakes < 0)
                {
                    maxMistakes = results.GetMaxCountForWidget(0) - results.GetQuotaLimitForWidget(0);
                    if (results.GetTerminalForWidgetIdx(1) != null)
                    {
                        maxMistakes += results.GetMaxCountForWidget(1) - results.GetQuotaLimitForWidget(1);
                    }
                }

                //do mad sprites.
                if (trashCounter <= maxMistakes / 2)
                {
                    madSprites[0].OnSpriteReveal.Invoke();
                }
                else if (trashCounter < maxMistakes)
                {
                    ResetSpritesFor(ref madSprites);
                    ShowSprite(madSprites[1]);
                }
                else if (trashCounter < (3 * maxMistakes) / 2)
                {
                    ResetSpritesFor(ref madSprites);
                    ShowSprite(madSprites[2]);
                }
                else
                {
                    ResetSpritesFor(ref madSprites);
                    ShowSprite(madSprites[3]);
                }
            }
        }
    }

    private void UpdateStamp()
    {
        // A stampTimer at or below zero means no stamp is pending, so nothing happens until
        // StampSequenceThread arms it.
        if(stampTimer <= 0.0f)
        {
            return;
        }

        stampTimer -= Time.unscaledDeltaTime;
        if(stampTimer <= 0.0f)
        {
            ResetSprites();
            //change.
            if(state == BossState.BadStamp)
            {
                state = BossState.Yelling;
                ShowSprite(yellingSprite);
            }
            else
            {
                state = BossState.WalkAway;
                ShowSprite(walkAwaySprites[0]);
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        switch (state)
        {
            case BossState.Start:
                UpdateStart();
                break;
            case BossState.Trash:
                UpdateTrash();
                break;
            case BossState.GoodStamp:
            case BossState.GreatStamp:
            case BossState.BadStamp:
                UpdateStamp();
                break;
            default:
                break;
        }
    }
}
