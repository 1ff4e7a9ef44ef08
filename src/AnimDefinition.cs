using UnityEngine;

/// <summary>
/// Sprite frames plus tween stacks for one renderable, with optional underlay and overlay
/// definitions drawn around it.
/// </summary>
public class AnimDefinition : ScriptableObject {
	public enum FlipBookAnimStyle {
		None,
		OnBeatRandom, // On every beat, pick frame at random
        OnBeatConsecutive,
        OnBeatPingPong,
        FrameRandom, // On every frame, pick frame at random
        InTickConsecutive,
        InTickPingPong,
        TweenTimeConsecutive,
        TweenTimePingPong
    }
	public AnimDefinition underlay = null;
	public FlipBookAnimStyle flipBookAnim;
	public AnimDefinition overlay = null;
	public string underlayLayerOverride = string.Empty;

	public Sprite[] sprites = new Sprite[0];
	public string overlayLayerOverride = string.Empty;

	public TweenDefinition[] Tweens = new TweenDefinition[0];
}
