/*
 * Describes a procedural animation as a set of Occasion flags and a stack of Tweens, each driven
 * by a normalised time t. Translation tweens add, scale tweens multiply, rotation tweens compose,
 * and alpha tweens are averaged. GetTransformation starts from identity and applies every tween in
 * stack order, and GetAlpha returns 1 when no alpha tween exists. Random easings call
 * UnityEngine.Random on each evaluation, so they give a new value on every call. The ShouldHide
 * and visible-property methods report which fields apply to the chosen settings.
 */
using UnityEngine;
using System;

[Serializable]
public class TweenDefinition {
	/// <summary>
	/// Flag values are single bits so occasions can be combined; INVALID is 0, and Idle starts at
	/// bit 1, not bit 0.
	/// </summary>
	[Flags]
	public enum OccasionEnum {
		INVALID = 0,
		Idle = 1 << 1,
		Tap = 1 << 2,
		React = 1 << 3,
		Action = 1 << 4,
		EnterPositive = 1 << 5,
		EnterNegative = 1 << 6,
        Tink = 1 << 7,
        Mistake = 1 << 8,
        PreGame = 1 << 9,
    }

	[Serializable]
	public class Tween {
		public enum TweenTypeEnum { ScaleX, ScaleY, TransX, TransY, Rotation, Alpha }
		public enum TweenEaseEnum { Linear, EaseIn, EaseOut, Bounce, Elastic, Random, RandomConstant, Custom }
		public TweenTypeEnum Type = TweenTypeEnum.Rotation;
		public TweenEaseEnum Easing = TweenEaseEnum.Random;
		[Tooltip("Only used if Easing == Custom")]
		public AnimationCurve Curve = new AnimationCurve();
		/// <summary>
		/// The default (1, 0) runs from 1 at t = 0 down to 0 at t = 1 under a linear ease.
		/// </summary>
		public Vector2 TweenRange = new Vector2(1.0f, 0.0f);

		public bool ShouldHideCurve() {
			return Easing != TweenEaseEnum.Custom;
		}

		public bool ShouldHideTweenRange() {
			return (Easing != TweenEaseEnum.Random && Easing != TweenEaseEnum.RandomConstant);
		}

		/// <summary>
		/// RandomConstant gives floor(t), which is 0 everywhere except t = 1; Random shares the
		/// linear ease.
		/// </summary>
		public float GetEaseAt(float t) {
			t = Mathf.Clamp01(t);
			switch(Easing) {
				case TweenEaseEnum.Custom:
					return Curve.Evaluate(t);
				case TweenEaseEnum.Bounce:
					return Ease.BounceEaseOut(t, 0.0f, 1.0f, 1.0f);
				case TweenEaseEnum.EaseIn:
					return Ease.CubicEaseIn(t, 0.0f, 1.0f, 1.0f);
				case TweenEaseEnum.EaseOut:
					return Ease.CubicEaseOut(t, 0.0f, 1.0f, 1.0f);
				case TweenEaseEnum.Elastic:
					return Ease.ElasticEaseOut(t, 0.0f, 1.0f, 1.0f);
				case TweenEaseEnum.RandomConstant:
					return Mathf.Floor(t);
				case TweenEaseEnum.Linear:
				case TweenEaseEnum.Random:
				default:
					return Ease.Linear(t, 0.0f, 1.0f, 1.0f);
			}
		}
		
		public void ApplyTransformation(float t, ref Vector3 trans, ref Quaternion rot, ref Vector3 scale) {
			if(Type == TweenTypeEnum.Alpha) {
				return;
			}
			t = GetEaseAt(t);
			// Custom uses the curve output directly over 0..1, and the other easings map it across
			// TweenRange. Example: Linear with range (2, 0) at t = 0.5 gives 1.
			float nMin = Easing != TweenEaseEnum.Custom ? TweenRange.x : 0.0f;
			float nMax = Easing != TweenEaseEnum.Custom ? TweenRange.y : 1.0f;
			if(Easing == TweenEaseEnum.Random || Easing == TweenEaseEnum.RandomConstant) {
				// Random easings replace the start with a random value in ±max(range). For Random
				// it is scaled by CircEaseIn(1 - t), which is 1 at t = 0 and 0 at t = 1; for
				// RandomConstant it is scaled by 1.
				nMin = Easing == TweenEaseEnum.Random ? Ease.CircEaseIn(1 - t, 0.0f, 1.0f, 1.0f) : 1.0f;
				nMin *= UnityEngine.Random.Range(-Mathf.Max(TweenRange.x, TweenRange.y), Mathf.Max(TweenRange.x, TweenRange.y));
			}

			if(Type == TweenTypeEnum.TransX) {
				// Translation adds, while scale multiplies, so a scale value reaching 0 collapses
				// that axis.
				trans.x += Mathf.LerpUnclamped(nMin, nMax, t);
			} else if(Type == TweenTypeEnum.TransY) {
				trans.y += Mathf.LerpUnclamped(nMin, nMax, t);
			} else if(Type == TweenTypeEnum.Rotation) {
				float rotZ = Mathf.LerpUnclamped(nMin, nMax, t);
				// The Z angle in degrees is slerped toward identity by the same t, so the applied
				// rotation fades as t reaches 1.
				rot = rot * Quaternion.Slerp(Quaternion.Euler(0.0f, 0.0f, rotZ), Quaternion.identity, t);
			} else if(Type == TweenTypeEnum.ScaleX) {
				scale.x *= Mathf.LerpUnclamped(nMin, nMax, t);
			} else if(Type == TweenTypeEnum.ScaleY) {
				scale.y *= Mathf.LerpUnclamped(nMin, nMax, t);
			}
		}

		public void ApplyAlphaCumulative(float t, ref float alpha) {
			t = GetEaseAt(t);
			float nMin = Easing != TweenEaseEnum.Custom ? TweenRange.x : 0.0f;
			float nMax = Easing != TweenEaseEnum.Custom ? TweenRange.y : 1.0f;
			if(Easing == TweenEaseEnum.Random || Easing == TweenEaseEnum.RandomConstant) {
				nMin = Easing == TweenEaseEnum.Random ? Ease.CircEaseIn(1 - t, 0.0f, 1.0f, 1.0f) : 1.0f;
				nMin *= UnityEngine.Random.Range(-Mathf.Max(TweenRange.x, TweenRange.y), Mathf.Max(TweenRange.x, TweenRange.y));
			}
			
			alpha += Mathf.LerpUnclamped(nMin, nMax, t);
		}

		/// <summary>
		/// Counts 2 fields, plus one more for Custom, Random or RandomConstant.
		/// </summary>
		public int GetNumVisibleProperties() {
			int ret = 2;
			ret += (Easing != TweenEaseEnum.Custom && Easing != TweenEaseEnum.Random && Easing != TweenEaseEnum.RandomConstant) ? 0 : 1; 

			return ret;
		}
	}

	public bool IsToBeat = false;
    public bool Loop = false;
	[Range(0.01f, 5.0f)]
	[Tooltip("Only used if IsToBeat == false")]
	public float DurationInSeconds = 0.5f;

	public OccasionEnum Occasion = OccasionEnum.Idle;

	public bool AssignPivot = true;
	[Tooltip("Only used if AssignPivot == true")]
	public Vector2 Pivot;

	public bool RepivotUnderlay = true;
	public bool RepivotOverlay = true;

	public Tween[] TweenStack = new Tween[1];

	public void GetTransformation(float t, out Vector3 trans, out Quaternion rot, out Vector3 scale) {
		trans = Vector3.zero;
		rot = Quaternion.identity;
		scale = Vector3.one;
		foreach(Tween tw in TweenStack) {
			tw.ApplyTransformation(t, ref trans, ref rot, ref scale);
		}
	}

	public float GetAlpha(float t) {
		float alphaSum = 0.0f;
		float alphaCount = 0.0f;
		foreach(Tween tw in TweenStack) {
			if(tw.Type == Tween.TweenTypeEnum.Alpha) {
				tw.ApplyAlphaCumulative(t, ref alphaSum);
				alphaCount++;
			}
		}
		// Example: two alpha tweens yielding 0.2 and 0.8 average to 0.5.
		return (alphaCount <= 0) ? 1.0f : (alphaSum / alphaCount);
	}

	public int GetNumVisibleProperties() {
		// Base count is 4, plus one for DurationInSeconds when not timed to the beat, plus each
		// tween's own count.
		int ret = 4;
		ret += IsToBeat ? 0 : 1;

		foreach(Tween tw in TweenStack) {
			ret += tw.GetNumVisibleProperties();
		}

		return ret;
	}
}
