/*
 * Animates an end-of-game conveyor: a belt and truck slide in, crates ride along the belt,
 * successful crates are recycled at its end, and failed ones are thrown into a trash can. Update
 * and the coroutines step a shared state machine. Fire runs the intro through Animate, waits for
 * Update to finish the crates, then winds the belt animators down. CoughItUp, started separately,
 * slides the belt away, raises the trash can and hands over to UpdateGarbage, which flies each
 * failed crate along a Bezier arc until none are left. Holding a mouse button or touch speeds
 * things up.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EOGBeltAnimator : MonoBehaviour
{
    /// <summary>
    /// Coroutines and Update each set or wait on this to pass control: INTRO, RAMP_UP, POST_INTRO,
    /// then CRATES or straight to POST_CRATES, then GARBAGE and OUTRO.
    /// </summary>
    protected AnimState state = AnimState.INTRO;

    public TrashCan trashcan;
    public RectTransform trashTransform { get { return trashcan.xform; } }
    public RectTransform beltTransform;
    public RectTransform truckTransform;
    
    /// <summary>
    /// Four control points for the throw arc; point 0 is where a failed crate flies before the arc
    /// starts.
    /// </summary>
    public RectTransform[] trashTossTrajectory = new RectTransform[0];
    public RectTransform trashTargetTransform;
    public float beltFinalX = 0.0f;
    [SerializeField]
    protected Animator[] anims = new Animator[0];

    private Vector3 GetTrashBezierPoint(float t)
    {
        // Returns the origin if any of the four points is unassigned.
        if(trashTossTrajectory[0] == null || trashTossTrajectory[1] == null || trashTossTrajectory[2] == null || trashTossTrajectory[3] == null)
        {
            return Vector3.zero;
        }
        return Maths.CalculateBezierPoint(t, trashTossTrajectory[0].position, trashTossTrajectory[1].position, trashTossTrajectory[2].position, trashTossTrajectory[3].position);
    }

    //constants
    public float beltAnimDuration = 2.0f;
    public AnimationCurve rampUpAnim = new AnimationCurve();
    public float rampUpDuration = 1.0f;
    public float crateDuration = 2.875f;
    public float crateRate = 0.88f;
    public float coughDuration = 0.5f;
    public float crateFallDuration = 0.33f;
    public float mouseDownSpeedUp = 5.0f;
    public float mouseUpSpeed = 2.0f;

    [SerializeField]
    protected List<EOGCrate> cratesToShow = new List<EOGCrate>();
    protected struct CrateTimerPair
    {
        public EOGCrate crate;
        public float timer;
    }
    /// <summary>
    /// Crates moving along the belt, oldest first; each timer is belt time already multiplied by
    /// the speed-up.
    /// </summary>
    protected LinkedList<CrateTimerPair> activeCrates = new LinkedList<CrateTimerPair>();
    /// <summary>
    /// Failed crates waiting to be thrown, in the order they left the belt; a timer below zero
    /// means the crate is still flying to the arc's start.
    /// </summary>
    protected LinkedList<CrateTimerPair> badCrates = new LinkedList<CrateTimerPair>();
    public float trashThrowSpeed = 10.0f;
    public float trashThrowRotSpeed = 10.0f;
    /// <summary>
    /// Counts failed crates that have reached the arc's start; OnEnable resets it.
    /// </summary>
    public int GarbageCount { get; set; } = 0;

    public bool HasBadCrates()
    {
        return badCrates.Count > 0;
    }

    public void OnEnable()
    {
        GarbageCount = 0;
        // Places the belt one width off to the left, the truck one width to the right and the
        // trash can one height below, ready for the slide-ins.
        beltTransform.anchoredPosition = new Vector2(-(beltTransform.rect.width), 0.0f);
        truckTransform.anchoredPosition = new Vector2(truckTransform.rect.width, 0.0f);
        trashTransform.anchoredPosition = new Vector2(0.0f, -(trashTransform.rect.height));
        for (int i = 0; i < anims.Length; ++i)
        {
            anims[i].SetFloat("Speed", 0.0f);
            anims[i].SetBool("Animate", false);
        }

        trashcan.Init();
        state = AnimState.INTRO;
    }

    public void OnDisable()
    {
        StopAllCoroutines();
        // Clearing cratesToShow also empties the list the caller passed to ShowCrates, since the
        // same list object is kept.
        cratesToShow.Clear();
        activeCrates.Clear();
        badCrates.Clear();
    }

    public System.Collections.IEnumerator Fire()
    {
        // With no animators Fire returns at once, so neither the intro nor the wind-down runs.
        if (anims.Length > 0)
        {
            for (int i = 0; i < anims.Length; ++i)
            {
                anims[i].SetFloat("Speed", 0.0f);
            }

            // Yielding the started coroutine waits until Animate has finished and set POST_INTRO.
            yield return StartCoroutine(Animate());

            while (state != AnimState.POST_CRATES)
                yield return 0;

            float speed = 0.0f;
            float timer = rampUpDuration;
            while (timer > 0.0f)
            {
                // The timer counts down, so the ramp-up curve plays in reverse, from its value at
                // 1 back to its value at 0.
                speed = rampUpAnim.Evaluate(Mathf.Clamp01(timer / rampUpDuration));
                for (int i = 0; i < anims.Length; ++i)
                {
                    anims[i].SetFloat("Speed", speed);
                }
                yield return 0;
                timer -= Time.unscaledDeltaTime;
            }
            for (int i = 0; i < anims.Length; ++i)
            {
                anims[i].SetFloat("Speed", 0.0f);
                anims[i].SetBool("Animate", false);
            }
        }
    }

    public System.Collections.IEnumerator CoughItUp()
    {
        float timer = 0.0f;
        Vector2 newPos = new Vector2();
        while (timer < beltAnimDuration)
        {
            if (beltTransform)
            {
                // A quad ease-in takes the belt from its resting x back off-screen to the left.
                newPos.Set(Mathf.LerpUnclamped(beltFinalX, -beltTransform.rect.width, Ease.QuadEaseIn(timer, 0, 1, beltAnimDuration)), 0.0f);
                beltTransform.anchoredPosition = newPos;
            }
            // The trash can rises with a bounce only when there are failed crates to throw.
            if (trashTransform && badCrates.Count > 0)
            {
                newPos.Set(0.0f, Mathf.Lerp(-trashTransform.rect.height, 0, Ease.BounceEaseOut(timer, 0, 1, beltAnimDuration)));
                trashTransform.anchoredPosition = newPos;
            }

            yield return 0;

            timer += Time.deltaTime;
        }

        // GARBAGE hands control to UpdateGarbage, and this coroutine finishes only after that sets
        // OUTRO, so a caller yielding on it waits for every failed crate.
        state = AnimState.GARBAGE;
        //DO NOT REMOVE.  Yes, it looks silly, but slightly logical.  We want to wait, but next frame because Update won't have fired.
        while (state == AnimState.GARBAGE)
        {
            yield return 0;
        }
    }

    public Vector3 GetCrateStartPos()
    {
        return new Vector3() { x = -150.0f };
    }

    //gets a list of crates to show.
    public void ShowCrates(List<EOGCrate> crates)
    {
        // Keeps the caller's list itself, not a copy; Update removes crates from it as they
        // launch.
        cratesToShow = crates;
    }

    // Update is called once per frame
    public void Update()
    {
        if (state == AnimState.POST_INTRO)
        {
            if (cratesToShow.Count > 0)
            {
                state = AnimState.CRATES;
            }
            else
            {
                state = AnimState.POST_CRATES;
            }
        }
        else if (state == AnimState.CRATES)
        {
            // A new crate launches only after the previous one has travelled crateRate of belt
            // time. Crates therefore stay a fixed distance apart whatever the speed-up: 0.88 of
            // 2.875, about 31% of the belt width.
            if ((activeCrates.Count <= 0 || activeCrates.Last.Value.timer > crateRate) && cratesToShow.Count > 0)
            {
                CrateTimerPair newPair = new CrateTimerPair();
                newPair.timer = 0.0f;
                newPair.crate = cratesToShow[0];
                cratesToShow.Remove(newPair.crate);
                activeCrates.AddLast(newPair);
            }
            UpdateCrates();
        }
        else if (state == AnimState.GARBAGE)
        {
            UpdateGarbage();
        }
    }

    protected void UpdateCrates()
    {
        LinkedListNode<CrateTimerPair> node = activeCrates.First;
        CrateTimerPair pair;
        Vector2 newPos = new Vector2();
        // Holding the mouse or a touch runs the belt at mouseDownSpeedUp and otherwise at
        // mouseUpSpeed; the animators are driven to match.
        float speedup = (Input.GetMouseButton(0) || Input.touchCount > 0) ? mouseDownSpeedUp : mouseUpSpeed;
        float animFactor = rampUpAnim.Evaluate(1.0f)*speedup;
        for (int i = 0; i < anims.Length; ++i)
        {
            anims[i].SetFloat("Speed", animFactor);
        }
        while (node != null)
        {
            pair = node.Value;
            //take last step then open it up.
            if (pair.timer / crateDuration < 0.5f && (pair.timer + Time.deltaTime * speedup) / crateDuration >= 0.5f)
            {
                pair.crate.Open(speedup);
            }
            
            pair.timer += Time.deltaTime * speedup;
            float t = pair.timer / crateDuration;
            //visibility check.
            if(!pair.crate.gameObject.activeSelf)
            {
                pair.crate.gameObject.SetActive(true);
            }
            // Progress 0 is one belt width left of the anchor and 1 is the anchor, reached when
            // the timer equals crateDuration.
            newPos.x = Mathf.LerpUnclamped(-(beltTransform.rect.width), 0.0f, t);
            pair.crate.RectXform.anchoredPosition = newPos;
            // The pair is a struct, so the changed copy must be written back into the node.
            node.Value = pair;
            node = node.Next;
        }

        //check pairs.
        while (activeCrates.Count > 0 && activeCrates.First.Value.timer >= crateDuration)
        {
            if (activeCrates.First.Value.crate.Record.IsSuccess())
            {
                activeCrates.First.Value.crate.enabled = false;
                activeCrates.First.Value.crate.RecycleWhenYouCan();
            }
            else
            {
                //if it is a failure, we want to carry it to the trash can- so reparent and re-add.
                CrateTimerPair badPair = activeCrates.First.Value;
                badPair.timer = -1.0f;
                // Reparenting with worldPositionStays keeps the crate where it is on screen while
                // it leaves the belt.
                badPair.crate.transform.SetParent(trashTargetTransform, true);
                badCrates.AddLast(badPair);
            }
            activeCrates.RemoveFirst();
        }

        //totally done?
        if (activeCrates.Count <= 0 && cratesToShow.Count <= 0)
        {
            state = AnimState.POST_CRATES;
        }
    }

    protected void UpdateGarbage()
    {
        // Without input the throw runs at normal speed, not at mouseUpSpeed.
        float speedup = (Input.GetMouseButton(0) || Input.touchCount > 0) ? mouseDownSpeedUp : 1.0f;
        Vector3 newPos = new Vector3();
        if (badCrates.Count > 0)
        {
            CrateTimerPair pair = badCrates.First.Value;
            if (pair.timer < 0.0f)
            {                
                pair.crate.SetTrailEnabled(true);

                RectTransform crateXform = pair.crate.RectXform;
                newPos = GetTrashBezierPoint(0.0f);
                // First phase: the crate moves in a straight line toward the arc's start at
                // trashThrowSpeed world units per unscaled second.
                crateXform.position = Vector3.MoveTowards(crateXform.position, newPos, Time.unscaledDeltaTime * trashThrowSpeed);
                // Within about 0.32 units (squared distance under 0.1) the crate counts as
                // arrived, and the timer switches it to the arc phase.
                if (Mathf.Abs((crateXform.position - newPos).sqrMagnitude) < 0.1f)
                {
                    pair.timer = 0.0f;
                    pair.crate.SetTrailEnabled(false);
                    pair.crate.TriggerSparks();
                    badCrates.First.Value = pair;
                    GarbageCount++;
                }
            }
            else
            {
                RectTransform crateXform = pair.crate.RectXform;
                pair.timer += Time.deltaTime*speedup;
                // The arc lasts coughDuration seconds of scaled, speed-up-adjusted time, with t
                // clamped so the crate ends exactly on the last point.
                newPos = GetTrashBezierPoint(Mathf.Clamp01(pair.timer/(coughDuration)));
                crateXform.position = newPos;

                crateXform.localRotation *= Quaternion.Euler(0.0f, 0.0f, trashThrowRotSpeed * Time.unscaledDeltaTime);
                
                if (pair.timer >= coughDuration)
                {
                    // At the arc's end the can shakes, results are told, and the crate is recycled
                    // with its rotation reset; the next crate in line starts on the next frame.
                    trashcan.Shake();
                    
                    GameStates.IGResults.Get().OnCough(pair.crate);
                    pair.crate.enabled = false;
                    crateXform.localRotation = Quaternion.identity;
                    
                    pair.crate.RecycleWhenYouCan();
                    badCrates.RemoveFirst();
                    //modify next trajectory for a bit of variability
                    Vector2 newTarget = trashTossTrajectory[0].anchoredPosition;
                    newTarget.y = UnityEngine.Random.Range(-25.0f, 25.0f);
                    trashTossTrajectory[0].anchoredPosition = newTarget;
                    trashTossTrajectory[1].anchoredPosition = newTarget;
                }
                else
                {
                    badCrates.First.Value = pair;
                }
            }
        }
        else
        {
            //done!
            state = AnimState.OUTRO;
        }
    }

    public enum AnimState
    {
        INTRO,
        RAMP_UP,
        POST_INTRO,
        CRATES,
        POST_CRATES,
        GARBAGE,
        OUTRO
    }

    /// <summary>
    /// Waits half of beltAnimDuration in scaled time and slides the belt and truck in. It then
    /// switches the animators on and ramps their speed up along rampUpAnim before handing over to
    /// Update with POST_INTRO.
    /// </summary>
    protected System.Collections.IEnumerator Animate()
    {
        state = AnimState.RAMP_UP;
        WaitForSeconds pause = new WaitForSeconds(beltAnimDuration/2);
        yield return pause;
        for (int i = 0; i < anims.Length; ++i)
        {
            anims[i].SetBool("Animate", false);
        }
        Vector2 newPos = new Vector2();
        float timer = 0.0f;
        while (timer < beltAnimDuration)
        {
            if (beltTransform)
            {
                // LerpUnclamped lets the elastic ease overshoot past beltFinalX and settle back.
                newPos.Set(Mathf.LerpUnclamped(-(beltTransform.rect.width), beltFinalX, Ease.ElasticEaseOut(timer, 0, 1, beltAnimDuration)), 0.0f);
                beltTransform.anchoredPosition = newPos;
            }
            if (truckTransform)
            {
                newPos.Set(Mathf.LerpUnclamped(truckTransform.rect.width, 0.0f, Ease.CircEaseOut(timer, 0, 1, beltAnimDuration)), 0.0f);
                truckTransform.anchoredPosition = newPos;
            }

            yield return 0;

            timer += Time.deltaTime;

        }
        for (int i = 0; i < anims.Length; ++i)
        {
            anims[i].SetBool("Animate", true);
        }
        float speed = 0.0f;
        timer = 0.0f;
        while (timer < rampUpDuration)
        {
            speed = rampUpAnim.Evaluate(timer/rampUpDuration);
            for (int i = 0; i < anims.Length; ++i)
            {
                anims[i].SetFloat("Speed", speed);
            }
            yield return 0;
            timer += Time.deltaTime;
        }

        state = AnimState.POST_INTRO;
    }
}
