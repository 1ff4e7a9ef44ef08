using UnityEngine;

/// <summary>
/// Draws one tile of a cell. spriteDefs[ActiveSprite] gives its frames and the tweens it plays on
/// squishPivot for the occasion its cell reports; the sprite renderers sit under squishPivot.
/// Mistakes raise MistakeMagnitude, which decays by GameStateManager.MistakeDecay per second.
/// </summary>
public class OgmoRenderable : PooledMonoBehaviour {
	public AnimDefinition[] spriteDefs = new AnimDefinition[0];
	[SerializeField] protected int activeSprite = 0;
	public Transform squishPivot;
	public SpriteRenderer spriteRend;
	public SpriteRenderer underlayRend;
	public SpriteRenderer overlayRend;

	protected LogicCell cell = null;
	public LogicCell Cell {
		get { return cell; }
	}

	protected Metronome.Beat ticker = null;

	private int frame = 0;
	private int lastBeat = -1;
	private Vector2 pivot = Vector2.zero;
	private TweenDefinition activeTween = null;
	private float tweenStartBeat = 0.0f;
	private TweenDefinition.OccasionEnum currentOccasion = TweenDefinition.OccasionEnum.INVALID;

	public int ActiveSprite {
		get { return activeSprite; }
		set { activeSprite = value; }
	}

	public SpriteRenderer SpriteRend {
		get { return spriteRend; }
	}

	public float TweenTimer { get; protected set; }
	public float MistakeMagnitude { get; protected set; }

	public int Frame {
		get { return frame; }
		set {
			frame = value;
			ShowFrame(SpriteRend, spriteDefs[activeSprite], frame);
		}
	}

	private static void ShowFrame(SpriteRenderer rend, AnimDefinition def, int frame) {
		if(rend != null && def != null && frame < def.sprites.Length) {
			rend.sprite = def.sprites[frame];
		}
	}

	private void ShowAllFrames(int frame) {
		Frame = frame;
		AnimDefinition def = spriteDefs[activeSprite];
		if(def != null) {
			ShowFrame(underlayRend, def.underlay, frame);
			ShowFrame(overlayRend, def.overlay, frame);
		}
	}

	public virtual void SetFrameMessage(int frame) {
		Frame = frame;
	}

	public virtual void SetAllFramesMessage(int frame) {
		ShowAllFrames(frame);
	}

	/// <summary>
	/// Moves registration to the new cell, joins the game's ticker and starts idle on frame 0.
	/// </summary>
	public virtual void Init(LogicCell _cell) {
		if(cell != null) {
			cell.UnregisterRenderable(this);
		}
		cell = _cell;
		cell.RegisterRenderable(this);

		if(ticker == null) {
			ticker = new Metronome.Beat("OgmoRenderable::(" + cell.X + "," + cell.Y + ")");
		}
		ticker.RegisterWithMetronome();

		MistakeMagnitude = 0.0f;
		ShowAllFrames(0);
		CurrentOccasion = TweenDefinition.OccasionEnum.Idle;
	}

	public virtual void OnDisable() {
		if(ticker != null) {
			ticker.UnregisterWithMetronome();
		}
		if(cell != null) {
			cell.UnregisterRenderable(this);
			cell = null;
		}
	}

	/// <summary>
	/// Starts the active definition's first tween whose Occasion flags include the occasion; with
	/// none the tile rests.
	/// </summary>
	public TweenDefinition.OccasionEnum CurrentOccasion {
		get { return currentOccasion; }
		set {
			currentOccasion = value;
			TweenTimer = 0.0f;
			tweenStartBeat = ticker.GetTotalBlendedBeats();
			activeTween = null;
			if(spriteDefs[activeSprite] != null) {
				foreach(TweenDefinition tween in spriteDefs[activeSprite].Tweens) {
					if((tween.Occasion & value) != 0) {
						activeTween = tween;
						break;
					}
				}
			}

			if(activeTween != null && activeTween.AssignPivot) {
				Repivot(activeTween.Pivot, activeTween.RepivotUnderlay, activeTween.RepivotOverlay);
			}
		}
	}

	/// <summary>
	/// Scaling and rotating squishPivot then happen around the pivot while the sprites stay in place.
	/// </summary>
	protected void Repivot(Vector2 newPivot, bool repivotUnderlay, bool repivotOverlay) {
		pivot = newPivot;
		squishPivot.localPosition = pivot;
		SpriteRend.transform.localPosition = -pivot;
		if(repivotUnderlay && underlayRend != null) {
			underlayRend.transform.localPosition = -pivot;
		}
		if(repivotOverlay && overlayRend != null) {
			overlayRend.transform.localPosition = -pivot;
		}
	}

	/// <summary>
	/// Progress of the active tween: beats since it began when IsToBeat, else seconds over its
	/// duration.
	/// </summary>
	protected float GetTweenTime() {
		if(activeTween == null) {
			return 0.0f;
		}
		return activeTween.IsToBeat ? ticker.GetTotalBlendedBeats() - tweenStartBeat : TweenTimer / activeTween.DurationInSeconds;
	}

	public void TriggerMistake(float magnitude) {
		MistakeMagnitude = Mathf.Max(MistakeMagnitude, magnitude);
	}

	protected virtual void HandleDefaultMistakeAnim() {
		if(MistakeMagnitude <= 0.0f) {
			CurrentOccasion = TweenDefinition.OccasionEnum.Idle;
		} else if(currentOccasion != TweenDefinition.OccasionEnum.Mistake) {
			CurrentOccasion = TweenDefinition.OccasionEnum.Mistake;
		}
	}

	public bool IsForegroundSprite() {
		return SpriteRend.sortingLayerName.Contains("Foreground");
	}

	public bool IsBackgroundSprite() {
		return SpriteRend.sortingLayerName.Contains("Background");
	}

	private static int PingPong(int i, int count) {
		int k = i % (2 * count - 2);
		return k < count ? k : 2 * count - 2 - k;
	}

	/// <summary>
	/// Advances the tween clock and picks the frame the flip-book style asks for.
	/// </summary>
	protected virtual void UpdateAnim() {
		TweenTimer += Time.deltaTime;
		AnimDefinition def = spriteDefs[activeSprite];
		if(def == null || def.sprites.Length <= 1) {
			return;
		}

		int count = def.sprites.Length;
		int beat = Mathf.FloorToInt(ticker.GetTotalBlendedBeats());
		float inTick = 1.0f - ticker.GetRemainingTime();
		float tweenT = Mathf.Clamp01(GetTweenTime());
		switch(def.flipBookAnim) {
			case AnimDefinition.FlipBookAnimStyle.OnBeatRandom:
				if(beat != lastBeat) {
					Frame = Random.Range(0, count);
				}
				break;
			case AnimDefinition.FlipBookAnimStyle.OnBeatConsecutive:
				Frame = beat % count;
				break;
			case AnimDefinition.FlipBookAnimStyle.OnBeatPingPong:
				Frame = PingPong(beat, count);
				break;
			case AnimDefinition.FlipBookAnimStyle.FrameRandom:
				Frame = Random.Range(0, count);
				break;
			case AnimDefinition.FlipBookAnimStyle.InTickConsecutive:
				Frame = Mathf.Min(count - 1, Mathf.FloorToInt(inTick * count));
				break;
			case AnimDefinition.FlipBookAnimStyle.InTickPingPong:
				Frame = PingPong(Mathf.FloorToInt(inTick * (2 * count - 2)), count);
				break;
			case AnimDefinition.FlipBookAnimStyle.TweenTimeConsecutive:
				Frame = Mathf.Min(count - 1, Mathf.FloorToInt(tweenT * count));
				break;
			case AnimDefinition.FlipBookAnimStyle.TweenTimePingPong:
				Frame = PingPong(Mathf.FloorToInt(tweenT * (2 * count - 2)), count);
				break;
		}
		lastBeat = beat;
	}

	/// <summary>
	/// Poses squishPivot for the active tween. A looping tween wraps; any other ends on its last
	/// pose and the tile goes back to Idle. With no tween the tile rests: at the pivot, unrotated,
	/// unscaled and opaque.
	/// </summary>
	protected void UpdateTween() {
		if(activeTween == null) {
			Pose(Vector3.zero, Quaternion.identity, Vector3.one, 1.0f);
			return;
		}

		TweenDefinition tween = activeTween;
		float t = GetTweenTime();
		bool finished = t >= 1.0f && !tween.Loop && currentOccasion != TweenDefinition.OccasionEnum.Idle;
		if(t >= 1.0f && tween.Loop) {
			t -= Mathf.Floor(t);
		}

		Vector3 trans;
		Quaternion rot;
		Vector3 scale;
		tween.GetTransformation(t, out trans, out rot, out scale);
		Pose(trans, rot, scale, tween.GetAlpha(t));

		if(finished) {
			CurrentOccasion = TweenDefinition.OccasionEnum.Idle;
		}
	}

	private void Pose(Vector3 trans, Quaternion rot, Vector3 scale, float alpha) {
		squishPivot.localPosition = (Vector3)pivot + trans;
		squishPivot.localRotation = rot;
		squishPivot.localScale = scale;
		Color color = SpriteRend.color;
		color.a = alpha;
		SpriteRend.color = color;
	}

	/// <summary>
	/// A tile draws only once Init has placed it on a cell.
	/// </summary>
	void Update() {
		if(cell == null) {
			return;
		}

		UpdateAnim();
		UpdateTween();
		if(MistakeMagnitude > 0.0f) {
			MistakeMagnitude = Mathf.Max(0.0f, MistakeMagnitude - GameStateManager.Get().MistakeDecay * Time.deltaTime);
			HandleDefaultMistakeAnim();
		}
	}
}
