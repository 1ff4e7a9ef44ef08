/*
 * Tests the splash-screen timeline, its click-to-skip path and the video variant by building each
 * scene by hand, stepping the shared Host and checking which scene name Host.SceneRequested
 * reports. Each test starts with Host.Reset, subscribes a list to SceneRequested, then advances
 * time with Host.Step or Host.Run before asserting on component state. The director's graphics,
 * audio, shape and sparkle are all wired up before its GameObject is activated, so the director
 * sees a complete scene from its first frame.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;

public class SplashTests
{
    /// <summary>
    /// Adds the component only if the new RectTransform object lacks it, so asking for
    /// RectTransform returns the one created with the object.
    /// </summary>
    static T Ui<T>(string name, Transform parent) where T : Component
    {
        GameObject go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        return go.GetComponent<T>() ?? go.AddComponent<T>();
    }

    // The splash scene as it holds the director, its graphics, a shape, the sparkle and the outlines.
    static SplashScreenDirector Splash(List<string> scenes)
    {
        Host.Reset();
        Host.SceneRequested += scenes.Add;
        RectTransform canvas = new GameObject("Canvas", typeof(RectTransform)).GetComponent<RectTransform>();
        canvas.sizeDelta = new Vector2(1280f, 720f);
        GameObject go = new GameObject("Director", typeof(RectTransform));
        // Kept inactive so Unity defers the director's Awake and OnEnable until every field below
        // is assigned.
        go.SetActive(false);
        SplashScreenDirector d = go.AddComponent<SplashScreenDirector>();
        d.source = go.AddComponent<AudioSource>();
        // 48000 * 6 samples at 48000 Hz on one channel gives a six-second clip.
        d.source.clip = AudioClip.Create("splash", 48000 * 6, 1, 48000, false);
        d.brightness = Ui<Image>("Brightness", canvas);
        d.logo = Ui<Image>("Logo", canvas);
        // Starting clear lets the later check show that the director itself sets the logo to
        // white.
        d.logo.color = Color.clear;
        d.textOverlap = Ui<Image>("Text", canvas);
        d.blackout = Ui<Image>("Blackout", canvas);
        d.faders = new Graphic[] { Ui<Image>("Fader", canvas) };
        d.outlinesGO = Ui<RectTransform>("Outlines", canvas).gameObject;
        // Hidden at first, so the first test's check that it is active shows the director turned
        // it on.
        d.outlinesGO.SetActive(false);
        // An outline that another script plays as soon as it is added, before its Start.
        Image outline = Ui<Image>("Outline", d.outlinesGO.transform);
        outline.color = Color.red;
        outline.gameObject.AddComponent<OutlineAnim>().Play();
        Fling shape = Ui<Fling>("Shape", canvas);
        shape.endAnchor = new Vector2(0.25f, 0.25f);
        d.shapes = new Fling[] { shape };
        SparkleMask s = Ui<RectTransform>("Sparkle", canvas).gameObject.AddComponent<SparkleMask>();
        s.mover = Ui<RectTransform>("Mover", s.transform);
        s.flareRect = Ui<RectTransform>("Flare", s.mover);
        s.maskRect = Ui<RectTransform>("Mask", s.transform);
        s.startPos = Ui<RectTransform>("From", canvas);
        s.endPos = Ui<RectTransform>("To", canvas);
        d.sparkle = s;
        // Activation, one Step and then Play, in that order, so that start-up code has run before
        // the timeline begins.
        go.SetActive(true);
        Host.Step();
        d.Play();
        return d;
    }

    [Fact]
    public void TimelineShowsOutlinesSparkleShapesLogoThenFadesAndLoadsMain()
    {
        List<string> scenes = new List<string>();
        SplashScreenDirector d = Splash(scenes);
        Fling shape = d.shapes[0];
        Host.Step();
        Assert.True(d.outlinesGO.activeSelf && d.source.isPlaying);
        Image outline = d.outlinesGO.GetComponentInChildren<Image>();
        Assert.Equal((1f, 0f, 0f), (outline.color.r, outline.color.g, outline.color.b));
        // Stops 0.45 s short of the kick, where the sparkle must already be running but the shape
        // must not have moved yet.
        Host.Run(d.kickAtSecond - 0.45f);
        Assert.True(d.sparkle.isAnimating);
        Assert.False(shape.animating);
        Host.Run(d.attackAtSecond - d.kickAtSecond);
        Assert.True(shape.animating && !d.outlinesGO.activeSelf);
        Assert.Equal(Color.white, d.logo.color);
        Host.Run(1f);
        Assert.InRange(shape.rect.anchoredPosition.x, 1f, 1e6f);
        Assert.Equal(0f, d.faders[0].canvasRenderer.GetAlpha(), 3);
        // Runs to 0.15 s before the end, measured from d.timer; with a duration of 6 and a timer
        // of 3.2 that is 2.65 s, and the fader must be mostly opaque while no scene has been
        // requested.
        Host.Run(d.durationInSeconds - 0.15f - d.timer);
        Assert.InRange(d.faders[0].canvasRenderer.GetAlpha(), 0.8f, 0.95f);
        Assert.Empty(scenes);
        // The final 0.2 s crosses durationInSeconds, and exactly one "Main" request must follow.
        Host.Run(0.2f);
        Assert.Equal(new[] { "Main" }, scenes);
    }

    [Fact]
    public void ClickSkipsWithAFadeOutThenLoadsMain()
    {
        List<string> scenes = new List<string>();
        SplashScreenDirector d = Splash(scenes);
        Host.Run(0.5f);
        // A press followed by a release one Step later forms the click.
        Host.SetMouse(Vector2.zero, true);
        Host.Step();
        Host.SetMouse(Vector2.zero, false);
        // At 0.6 s into the skip, the blackout alpha and the audio volume must both be partway
        // through their fades.
        Host.Run(0.6f);
        Assert.InRange(d.blackout.color.a, 0.3f, 0.7f);
        Assert.InRange(d.source.volume, 0.1f, 0.4f);
        Assert.Empty(scenes);
        // At 1.3 s after the click, the fade has finished and "Main" has been requested once.
        Host.Run(0.7f);
        Assert.Equal(new[] { "Main" }, scenes);
    }

    [Fact]
    public void ContinueAfterSplashLoadsMainWhenTheVideoEnds()
    {
        Host.Reset();
        List<string> scenes = new List<string>();
        Host.SceneRequested += scenes.Add;
        GameObject go = new GameObject("Video");
        go.SetActive(false);
        VideoPlayer player = go.AddComponent<VideoPlayer>();
        player.clip = new VideoClip(2.0);
        go.AddComponent<ContinueAfterSplash>().player = player;
        go.SetActive(true);
        // At 1.9 s of a 2-second clip the video has not ended, so no scene may have been
        // requested.
        Host.Run(1.9f);
        Assert.Empty(scenes);
        Host.Run(0.2f);
        Assert.Equal(new[] { "Main" }, scenes);
        // Unity's overloaded equality reports a destroyed object as null, so this checks that the
        // video object was destroyed after the load.
        Assert.True(go == null);
    }
}
