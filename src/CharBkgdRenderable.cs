/*
 * Renders a character-background cell and, when active sprite index 5 is shown, runs a door that
 * moves between its first and last frame over doorDuration seconds while opening or closing.
 * UpdateAnim advances only TweenTimer and the door timer, and mistakes simply return to Idle.
 */
using UnityEngine;

public class CharBkgdRenderable : OgmoRenderable {
    // Door
    private bool isDoorOpen = false;
    /// <summary>
    /// Time into the open motion: it grows while open and shrinks while closed; -1 marks a freshly
    /// initialised, closed door.
    /// </summary>
    private float doorTimer = -1.0f;
    public float doorDuration = 0.3f;

    public bool IsDoor() {
		return (ActiveSprite == 5);
	}

    public bool IsDoorOpen {
        get { return IsDoor() && isDoorOpen; }
        set {
            isDoorOpen = value;
            // Clamping lets a reversal start from the current frame, and it lifts the initial -1
            // to 0.
            doorTimer = Mathf.Clamp(doorTimer, 0.0f, doorDuration);
            UpdateDoorAnim();
        }
    }
	
	public void OpenDoor() {
		if(IsDoor()) {
			IsDoorOpen = true;
		}
	}
	
	public void CloseDoor() {
		if(IsDoor()) {
			IsDoorOpen = false;
		}
    }

    public override void Init (LogicCell _cell)
    {
        isDoorOpen = false;
        doorTimer = -1.0f;
        base.Init (_cell);
    }

    protected override void HandleDefaultMistakeAnim() {
        CurrentOccasion = TweenDefinition.OccasionEnum.Idle;
    }
	
	protected void UpdateDoorAnim() {
		if(!IsDoor() || spriteDefs[ActiveSprite] == null) {
			return;
		}

        float timerT = Mathf.Clamp01(doorTimer / doorDuration);
        // Frames only update while the timer moves inside the range or leaves it this frame, so the
        // door settles on its end frame and then stops forcing frames.
        if((IsDoorOpen && doorTimer - Time.deltaTime <= doorDuration) || (!IsDoorOpen && doorTimer + Time.deltaTime >= 0.0f)) {
            // Example: doorDuration 0.3, timer 0.15 and 5 sprites give t 0.5, so round(0.5 × 4) is
            // frame 2.
            Frame = Mathf.RoundToInt(timerT * (spriteDefs[ActiveSprite].sprites.Length - 1));
        }
    }
	
	protected override void UpdateAnim() {
        TweenTimer += Time.deltaTime;
        if(IsDoor()) {
            doorTimer += isDoorOpen ? Time.deltaTime : -Time.deltaTime;
            UpdateDoorAnim();
        }
	}
}
