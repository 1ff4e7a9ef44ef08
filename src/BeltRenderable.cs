/*
 * Advances a conveyor-belt sprite through its frames in time with the metronome's blended beat
 * count, so belts scroll with the music. It reverses the frame order when the cell's direction, or
 * a neighbour's, calls for a flip. Init creates a Metronome.Beat once per instance but registers
 * it on every call, and the beat is reset when registration completes; OnDisable unregisters it.
 * Beat-driven frames run only when the sorting layer name starts with "Belt" and the game is
 * running. The mistake animation is replaced by a small cosine shake across the belt.
 */
using UnityEngine;
using Chiptune;



public class BeltRenderable : OgmoRenderable {
    private Metronome.Beat myBeat = null;

    public bool enableBeltAnim = false;

    [SerializeField]
    [ShowOnly] 
    private float animTimer;
    [Range(0.01F, 5.0F)]
    public float animMultiplyer = 1.0f;

    /// <summary>
    /// Active sprite indices 0–7, 13 and 15–17 count as horizontal pieces, 0 and 2 as horizontal
    /// edges, and 9–11 as vertical pieces.
    /// </summary>
    protected bool IsBeltRenderableHoriz() {
		return (ActiveSprite >= 0 && ActiveSprite <= 7)
			|| ActiveSprite == 13
			|| (ActiveSprite >= 15 && ActiveSprite <= 17);
	}

	protected bool IsBeltRenderableEdge() {
		return ActiveSprite == 0
			|| ActiveSprite == 2;
	}

	protected bool IsBeltRenderableVert() {
		return ActiveSprite >= 9
			&& ActiveSprite <= 11;
	}

	/// <summary>
	/// Frame count of the active sprite definition; UpdateAnim uses it as a modulus, so it must be
	/// non-zero.
	/// </summary>
	public int NumFrames {
		get { return (spriteDefs[ActiveSprite]).sprites.Length; }
	}

    /// <summary>
    /// The beat is built only on the first Init, and its name carries the cell coordinates; later
    /// Inits reuse it and only register it again.
    /// </summary>
    public override void Init(LogicCell _cell) {
        if(myBeat == null) {
            myBeat = new Metronome.Beat("BeltRenderable::(" + _cell.X + "," + _cell.Y + ")");
            myBeat.OnRegister += OnRegisterComplete;
        }

        myBeat.RegisterWithMetronome();
        enableBeltAnim = SpriteRend.sortingLayerName.StartsWith("Belt");

        base.Init(_cell);
    }

    public void OnRegisterComplete(Metronome ticker) {
        myBeat.Reset();
    }

	public override void OnDisable() {
        if(myBeat != null) {
            myBeat.UnregisterWithMetronome();
        } 
        base.OnDisable();
	}


	/// <summary>
	/// Both frame messages are ignored, so belt frames come only from UpdateAnim.
	/// </summary>
	public override void SetFrameMessage(int frame) {}
	public override void SetAllFramesMessage(int frame) {}

	protected virtual void updateInput(InputManager.GameInput input) {
		if (input.state == InputManager.GameInput.eInputState.TRIGGERED) {
			Cell.BroadcastRenderableEvent(TweenDefinition.OccasionEnum.Tink);
		}
    }
	
	protected override void UpdateAnim() {
		base.UpdateAnim();
        if(!enableBeltAnim || !GameStateManager.IsInGameRunning()) {
            return;
        }
		int onFrame = Frame;

        // Example: 2.25 blended beats with 4 frames and a multiplier of 1 gives animTimer 9, and 9
        // % 4 is frame 1; when flipped this becomes 4 - 1 - 1 = 2.
        animTimer = myBeat.GetTotalBlendedBeats() * NumFrames * animMultiplyer;

        int newFrame = Mathf.FloorToInt(animTimer) % NumFrames;
		
		// Vertical pieces flip when the cell points North and stay unflipped when it points South.
		// Otherwise the south neighbour, then the north neighbour, is checked for a North
		// direction.
		bool flipped = false;
		if(IsBeltRenderableVert()) {
			if(cell.HasDirection(LogicCell.DirectionEnum.North)) {
				// NEED FLIP!
				flipped = true;
			} else if(cell.HasDirection(LogicCell.DirectionEnum.South)) {
				// N/A
			} else {
				LogicCell checkCell = cell.GetNeighbour(LogicCell.DirectionEnum.South);
				if(checkCell != null && checkCell.HasDirection(LogicCell.DirectionEnum.North)) {
					// NEED FLIP!
					flipped = true;
				} else {
					checkCell = cell.GetNeighbour(LogicCell.DirectionEnum.North);
					if(checkCell != null && checkCell.HasDirection(LogicCell.DirectionEnum.North)) {
						// NEED FLIP!
						flipped = true;
					}
				}
			}
		} else if(IsBeltRenderableHoriz()) {
			// Edge sprite 0 checks its east neighbour and edge sprite 2 its west neighbour; either
			// flips when that neighbour points East. A missing neighbour leaves it unflipped.
			// Other horizontal pieces flip when the cell itself points East.
			if(IsBeltRenderableEdge()) {	
				if(ActiveSprite == 0) {
					LogicCell checkCell = cell.GetNeighbour(LogicCell.DirectionEnum.East);
					if(checkCell != null) {
						flipped =  checkCell.HasDirection(LogicCell.DirectionEnum.East);
					}
				} else {
					LogicCell checkCell = cell.GetNeighbour(LogicCell.DirectionEnum.West);
					if(checkCell != null) {
						flipped =  checkCell.HasDirection(LogicCell.DirectionEnum.East);
					}
				}
			} else {
				flipped = cell.HasDirection(LogicCell.DirectionEnum.East);
			}
		}

		if(flipped) {
			newFrame = NumFrames - newFrame - 1;
		}

		// Frame is written only when it changes, and an out-of-range value is logged instead of
		// being applied.
		if(onFrame != newFrame) {
			if(newFrame < 0 || newFrame >= NumFrames) {
				GameStateManager.LogError("[BeltRenderable::UpdateAnim] - onFrame is set from " + onFrame + " -> " + newFrame + " which is peculiar when numFrames == " + NumFrames + ".", this.gameObject);
			} else {
				Frame = newFrame;
			}
		}
	}
	
	// Need to override this cause bad things happen.
	protected override void HandleDefaultMistakeAnim() {
		// Shake stays zero and the occasion returns to Idle once MistakeMagnitude reaches zero.
		Vector2 shake = new Vector2();
		if(MistakeMagnitude <= 0) {
			CurrentOccasion = TweenDefinition.OccasionEnum.Idle;
		} else {
			// Scales the shake from 0 to 1 as MistakeMagnitude rises toward MistakeDecay.
			float magnitude = Mathf.Clamp01(MistakeMagnitude / GameStateManager.Get().MistakeDecay);
			
			float shakeX = 0.0f;
			if(IsBeltRenderableVert()) {
				// Phase is the cell's row fraction plus the tick's remaining time, so cells ripple
				// in sequence. Example: row 2 of 8 with 0.1 remaining gives 0.35, and cos(0.7π) ×
				// 0.3 ≈ -0.18 at full magnitude.
				shakeX = ((float)Cell.Y / (float)Cell.MyPlayfield.GetLength(1)) + ticker.GetRemainingTime(); 
				shakeX = Mathf.Lerp(0.0f, Mathf.Cos(shakeX * Mathf.PI * 2.0f) * 0.3f, magnitude);
			}
			
			float shakeY = 0.0f;
			if(IsBeltRenderableHoriz()) {
				// Horizontal pieces shake on y with the column fraction, twice the time rate and a
				// 0.25 amplitude.
				shakeY = ((float)Cell.X / (float)Cell.MyPlayfield.GetLength(0)) + ticker.GetRemainingTime() * 2; 
				shakeY = Mathf.Lerp(0.0f, Mathf.Cos(shakeY * Mathf.PI * 2.0f) * 0.25f, magnitude);
			}

			shake.Set(shakeX, shakeY);
		}
		
		// Default
		Vector2 pivot = new Vector2(0.5f, -0.5f);
		Repivot(pivot, true, true);
		// The shake is added on top of the default pivot after Repivot, so it offsets only the
		// squish pivot's local position.
		squishPivot.localPosition = pivot + shake;
	}
}
