// The start: plays the engine's part only. It builds the splash scene's objects as the scene holds
// them and starts it, steps frames, builds Main when the game asks for it, pulls the audio that the
// game's scripts make, writes it to a WAV file and prints the game's log.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

static class Program
{
    const float FrameSeconds = 1f / 60f;

    /// <summary>
    /// Builds the object inactive, so the components added here wait for SetActive(true) before
    /// their Awake and OnEnable run, after the caller has set their fields.
    /// </summary>
    static GameObject Make(string name, Transform parent, params Type[] components)
    {
        GameObject go = new GameObject(name, typeof(RectTransform));
        go.SetActive(false);
        if (parent != null)
            go.transform.SetParent(parent, false);
        foreach (Type t in components)
            go.AddComponent(t);
        return go;
    }

    /// <summary>
    /// Activates at once, so it suits parts whose Awake needs no fields set by the caller.
    /// </summary>
    static T Child<T>(string name, Transform parent) where T : Component
    {
        GameObject go = Make(name, parent, typeof(T));
        go.SetActive(true);
        return go.GetComponent<T>();
    }

    static void BuildSplash()
    {
        RectTransform canvas = Child<RectTransform>("Canvas", null);
        canvas.sizeDelta = new Vector2(1280f, 720f);
        GameObject directorGO = Make("SplashScreenDirector", canvas, typeof(SplashScreenDirector), typeof(AudioSource));
        SplashScreenDirector director = directorGO.GetComponent<SplashScreenDirector>();
        director.source = directorGO.GetComponent<AudioSource>();
        // Six seconds of stereo at 48000 Hz, which is 288000 sample frames.
        director.source.clip = AudioClip.Create("splash", 48000 * 6, 2, 48000, false);
        director.brightness = Child<Image>("Brightness", canvas);
        director.logo = Child<Image>("Logo", canvas);
        director.textOverlap = Child<Image>("TextOverlap", canvas);
        director.blackout = Child<Image>("Blackout", canvas);
        director.faders = new Graphic[] { Child<Image>("FaderLeft", canvas), Child<Image>("FaderRight", canvas) };

        // Outlines stays inactive here, so its child's OutlineAnim does not wake until something
        // activates Outlines.
        GameObject outlines = Make("Outlines", canvas);
        Child<Image>("Outline", outlines.transform).gameObject.AddComponent<OutlineAnim>();
        director.outlinesGO = outlines;

        director.shapes = new Fling[3];
        for (int i = 0; i < director.shapes.Length; ++i)
        {
            GameObject shapeGO = Make("Shape" + i, canvas, typeof(Image), typeof(Fling));
            Fling shape = shapeGO.GetComponent<Fling>();
            // Shape0, Shape1 and Shape2 end at x anchors -0.2, 0 and 0.2.
            shape.endAnchor = new Vector2(0.2f * (i - 1), 0.3f);
            shapeGO.SetActive(true);
            director.shapes[i] = shape;
        }

        GameObject sparkleGO = Make("Sparkle", canvas, typeof(SparkleMask));
        SparkleMask sparkle = sparkleGO.GetComponent<SparkleMask>();
        sparkle.mover = Child<RectTransform>("Mover", sparkleGO.transform);
        sparkle.flareRect = Child<RectTransform>("Flare", sparkle.mover);
        sparkle.maskRect = Child<RectTransform>("Mask", sparkleGO.transform);
        sparkle.startPos = Child<RectTransform>("SparkleStart", canvas);
        sparkle.endPos = Child<RectTransform>("SparkleEnd", canvas);
        sparkle.endPos.anchoredPosition = new Vector2(400f, 0f);
        sparkle.gaps = new SparkleMask.Gap[] { new SparkleMask.Gap { startPos = 0.1f, endPos = 0.2f }, new SparkleMask.Gap { startPos = 0.6f, endPos = 0.7f } };
        sparkleGO.SetActive(true);
        director.sparkle = sparkle;

        GameObject hiroGO = Make("Hiro", canvas, typeof(HiroSplashFidget));
        HiroSplashFidget hiro = hiroGO.GetComponent<HiroSplashFidget>();
        hiro.rect = hiroGO.GetComponent<RectTransform>();
        hiro.fromAnchor = new Rect(0.4f, 0.1f, 0.6f, 0.5f);
        hiro.toAnchor = new Rect(0.4f, 0.12f, 0.6f, 0.52f);
        hiroGO.SetActive(true);

        // Activated last, so the director wakes with every reference it holds already set.
        directorGO.SetActive(true);
        // The scene starts the director's timeline as soon as it is loaded.
        director.Play();
    }

    static void BuildMain()
    {
        GameObject main = Make("GameStateManager", null, typeof(Metronome), typeof(Synthedestroyer), typeof(SocialManager), typeof(GameStateManager));
        GameObject ui = Make("UITicker", main.transform, typeof(Metronome));
        GameStateManager gsm = main.GetComponent<GameStateManager>();
        // GetComponent looks only on this object, so ticker is main's own Metronome and never the
        // UITicker child's.
        gsm.ticker = main.GetComponent<Metronome>();
        gsm.UITicker = ui.GetComponent<Metronome>();
        gsm.synth = main.GetComponent<Synthedestroyer>();
        gsm.synth.ticker = gsm.ticker;
        gsm.social = main.GetComponent<SocialManager>();
        // Set before main is activated, because GameStateManager.Awake reads startState.
        gsm.startState = GameStateManager.GameState.FrontEnd;
        ui.SetActive(true);
        main.SetActive(true);
    }

    static int Main(string[] args)
    {
        string wavPath = args.Length > 0 ? args[0] : "title.wav";
        float mainSeconds = args.Length > 1 ? float.Parse(args[1], System.Globalization.CultureInfo.InvariantCulture) : 8f;
        Host.EchoLog = true;
        Host.SceneRequested += scene =>
        {
            Console.WriteLine("[host] loading scene " + scene);
            if (scene == "Main")
                BuildMain();
        };

        int rate = AudioSettings.GetConfiguration().sampleRate;
        // Audio frames per 1/60 s step, e.g. 800 at 48000 Hz; the buffer holds two interleaved
        // channels, so 1600 floats.
        int framesPerStep = (int)(rate * FrameSeconds);
        MemoryStream pcm = new MemoryStream();
        BinaryWriter pcmWriter = new BinaryWriter(pcm);
        float[] buffer = new float[framesPerStep * 2];
        // Negative until the first step that has a GameStateManager; the splash's audio is pulled
        // but not written.
        float mainTime = -1f;

        Console.WriteLine("[host] loading scene Splash");
        BuildSplash();
        while (mainTime < mainSeconds)
        {
            Host.Step(FrameSeconds);
            // Cleared each step, so a pull that writes nothing records silence instead of the
            // previous step.
            Array.Clear(buffer, 0, buffer.Length);
            Host.PullAudio(buffer, 2);
            if (GameStateManager.Get(false) != null)
            {
                mainTime = mainTime < 0f ? 0f : mainTime + FrameSeconds;
                foreach (float s in buffer)
                    pcmWriter.Write((short)(Mathf.Clamp(s, -1f, 1f) * short.MaxValue));
            }
            else if (Time.realtimeSinceStartup > 30f)
            {
                Console.WriteLine("[host] Main was never loaded");
                return 1;
            }
        }

        using (BinaryWriter wav = new BinaryWriter(File.Create(wavPath)))
        {
            int dataBytes = (int)pcm.Length;
            // Write(char[]) emits one byte per ASCII letter, where Write(string) would add a
            // length prefix. The RIFF size, 36 + data, counts everything after its own 8 bytes.
            wav.Write("RIFF".ToCharArray()); wav.Write(36 + dataBytes); wav.Write("WAVEfmt ".ToCharArray());
            // PCM format 1 with two channels; the byte rate is rate × 2 channels × 2 bytes, e.g.
            // 192000 at 48000 Hz.
            wav.Write(16); wav.Write((short)1); wav.Write((short)2); wav.Write(rate); wav.Write(rate * 4);
            wav.Write((short)4); wav.Write((short)16); wav.Write("data".ToCharArray()); wav.Write(dataBytes);
            wav.Write(pcm.ToArray());
        }
        Console.WriteLine("[host] wrote " + mainSeconds + " s of Main's audio to " + wavPath);
        return 0;
    }
}
