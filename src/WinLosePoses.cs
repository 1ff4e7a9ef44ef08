/*
 * Holds the success and failure poses for a character. Enabling or disabling the component hides
 * them all, and a show call reveals one chosen pose and fires its reveal event. Showing a pose
 * does not hide poses that are already active, so only the reset clears earlier ones.
 */
using UnityEngine;
using UnityEngine.Events;

public class WinLosePoses : MonoBehaviour
{
    [System.Serializable]
    public struct HiroPair
    {
        public GameObject target;
        public UnityEvent OnSpriteReveal;
    }

    public HiroPair[] successSprites = new HiroPair[0];
    public HiroPair[] failSprites = new HiroPair[0];

    private void OnEnable()
    {
        ResetSprites();
    }

    private void OnDisable()
    {
        ResetSprites();
    }

    private void ResetSprites()
    {
        for (int i = 0; i < successSprites.Length; ++i)
        {
            successSprites[i].target.SetActive(false);
        }

        for (int i = 0; i < failSprites.Length; ++i)
        {
            failSprites[i].target.SetActive(false);
        }
    }

	/// <summary>
	/// Maps a 0..1 value to an index. With 4 poses, 0.5 picks index 2 and 1.0 gives 4, which is
	/// clamped to 3. A negative value falls through to a random pick.
	/// </summary>
	public void ShowSuccess(float value)
	{
        ShowSuccess(Mathf.FloorToInt(value * successSprites.Length));
	}

    /// <summary>
    /// A negative index, including the default, picks a random pose. Out-of-range indices are
    /// clamped, and with no poses nothing happens.
    /// </summary>
    public void ShowSuccess(int idx = -1)
    {
        if (successSprites.Length > 0)
        {
            if (idx < 0)
            {
                idx = Random.Range(0, successSprites.Length);
            }

            idx = Mathf.Clamp(idx, 0, successSprites.Length - 1);
            successSprites[idx].target.SetActive(true);
            successSprites[idx].OnSpriteReveal.Invoke();
        }
    }

    public void ShowFailure(float value)
    {
        ShowFailure(Mathf.FloorToInt(value * failSprites.Length));
    }

    public void ShowFailure(int idx = -1)
    {
        if (failSprites.Length > 0)
        {
            if (idx < 0)
            {
                idx = Random.Range(0, failSprites.Length);
            }

            idx = Mathf.Clamp(idx, 0, failSprites.Length - 1);
            failSprites[idx].target.SetActive(true);
            failSprites[idx].OnSpriteReveal.Invoke();
        }
    }
}
