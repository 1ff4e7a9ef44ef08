/*
 * Loads the Main scene when the assigned video player raises loopPointReached, which Start
 * subscribes to; player must be set before Start runs.
 */
using UnityEngine;
using UnityEngine.Video;
using UnityEngine.SceneManagement;

[RequireComponent(typeof(VideoPlayer))]
public class ContinueAfterSplash : MonoBehaviour
{
    public VideoPlayer player;

	// Use this for initialization
	void Start()
    {
        player.loopPointReached += OnSplashFinished;
	}

    public void OnSplashFinished(UnityEngine.Video.VideoPlayer vp)
    {
        SceneManager.LoadScene("Main");
    }
}
