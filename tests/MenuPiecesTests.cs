/*
 * Tests four menu components, each built under Scene.Rect parents and stepped through host time.
 * ClipboardStack sends its top sheet away on a downward swipe and raises OnFinalSwipe on the last
 * sheet. ImageHover moves its anchors up to a peak and back. Arm slides in from one width to the
 * left, records the arm as seen in save data, and slides out. DVDLogo bounces inside its parent
 * and unlocks the DVD corner achievement when it meets two edges at once.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class MenuPiecesTests
{
    // Begins a drag and moves the pointer by each dy, as the clipboard's event trigger would.
    static void Drag(ClipboardStack stack, params float[] dys)
    {
        stack.BeginDrag(new PointerEventData());
        foreach (float dy in dys) stack.Drag(new PointerEventData { delta = new Vector2(0f, dy) });
    }

    [Fact]
    public void ClipboardSwipesDropTopSheetsThenTheLastRaisesFinalSwipe()
    {
        Host.Reset();
        RectTransform board = Scene.Rect("Clipboard", null, 400f, 500f);
        board.gameObject.SetActive(false);
        ClipboardStack stack = board.gameObject.AddComponent<ClipboardStack>();
        // Three sheets: two swipes send sheets away, and the third raises OnFinalSwipe while the
        // last sheet stays.
        stack.paperStack = new Graphic[3];
        for (int i = 0; i < 3; i++) stack.paperStack[i] = Scene.Rect("Sheet" + i, board, 300f, 400f).gameObject.AddComponent<Image>();
        stack.thumbDown = Scene.Rect("ThumbDown", board, 50f, 50f).gameObject.AddComponent<Image>();
        stack.thumbUp = Scene.Rect("ThumbUp", board, 50f, 50f).gameObject.AddComponent<Image>();
        board.gameObject.SetActive(true);
        int finals = 0;
        stack.OnFinalSwipe = () => finals++;
        // Init runs once the stack is filled and active.
        stack.Init();
        RectTransform top = stack.paperStack[0].rectTransform, second = stack.paperStack[1].rectTransform;

        // Five downward moves in a row; the later case shows that four after an upward move are
        // not enough.
        Drag(stack, -30f, -25f, -20f, -15f, -10f);
        Host.Step(0.1f);
        // At 0.1 s the thumb-up shows and the sheet has started down but not reached its rest.
        Assert.True(stack.thumbUp.enabled);
        Assert.InRange(top.anchoredPosition.y, -600f, -0.0001f);
        Host.Run(1.6f, 0.1f);
        // ExpoEaseIn ends at 1: the sheet rests 1.5 heights down, the thumb is back down.
        Assert.Equal(-600f, top.anchoredPosition.y, 2);
        Assert.True(stack.thumbDown.enabled && !stack.thumbUp.enabled);

        // An upward move empties the window, so four more downward moves are not a swipe.
        Drag(stack, -30f, -30f, 5f, -30f, -30f, -30f, -30f);
        Host.Run(1.6f, 0.1f);
        // The second sheet has not moved, so there was no swipe.
        Assert.Equal(0f, second.anchoredPosition.y);

        Drag(stack, -30f, -30f, -30f, -30f, -30f);
        Host.Run(1.6f, 0.1f);
        Assert.Equal(-600f, second.anchoredPosition.y, 2);
        // The second sheet is gone, but one sheet remains, so no final swipe yet.
        Assert.Equal(0, finals);

        Drag(stack, -30f, -30f, -30f, -30f, -30f);
        Host.Run(1.6f, 0.1f);
        Assert.Equal(1, finals);
        // The last sheet stays at y 0 while OnFinalSwipe is raised once.
        Assert.Equal(0f, stack.paperStack[2].rectTransform.anchoredPosition.y);
    }

    [Fact]
    public void ImageHoverGoesOutAndBackWithoutPassingItsPeak()
    {
        Host.Reset();
        RectTransform target = Scene.Rect("Hover", Scene.Rect("Menu", null, 400f, 400f), 100f, 100f);
        target.gameObject.SetActive(false);
        ImageHover hover = target.gameObject.AddComponent<ImageHover>();
        hover.target = target;
        // repivot y 0.2 is the anchor height at the peak. Duration 2 s is each half of a 4 s
        // cycle, so the peak falls at step 20.
        hover.repivot = new Vector2(0f, 0.2f);
        hover.duration = 2f;
        target.gameObject.SetActive(true);

        float highest = 0f;
        // Thirty-nine steps of 0.1 s: exactly at the peak at 2 s, and no step passes it.
        for (int i = 1; i <= 39; i++)
        {
            Host.Step(0.1f);
            highest = Mathf.Max(highest, target.anchorMin.y);
            if (i == 20) Assert.Equal(0.2f, target.anchorMin.y, 3);
        }
        Assert.InRange(highest, 0.19f, 0.2001f);
        // 3.9 of a 4 second cycle: nearly back at the start.
        Assert.InRange(target.anchorMin.y, 0f, 0.001f);
        // The min and max anchors move together, keeping a height of one.
        Assert.Equal(1f + target.anchorMin.y, target.anchorMax.y, 4);
    }

    [Fact]
    public void ArmSlidesInRecordingItsArmAsSeenThenSlidesOut()
    {
        Host.Reset();
        GameStateManager gsm = Scene.Hub();
        RectTransform rt = Scene.Rect("Arm", Scene.Rect("Hub", null, 800f, 600f), 100f, 200f);
        rt.gameObject.SetActive(false);
        Arm arm = rt.gameObject.AddComponent<Arm>();
        arm.rect = rt;
        arm.target = rt.gameObject.AddComponent<Image>();
        // Linear curves, so the slide's position is easy to bound halfway.
        arm.potentialArms = new[] { new Sprite(), new Sprite(), new Sprite() };
        arm.xTransitionIn = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
        arm.xTransitionOut = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(1f, 0f));
        rt.gameObject.SetActive(true);
        arm.Init();
        // Init parks the 100-wide arm at x -100, one width left of its rest at 0.
        Assert.Equal(-100f, rt.anchoredPosition.x, 3);

        arm.AnimateIn();
        // AnimateIn records progress at once: one arm out of MAX_ARMS.
        Assert.Equal(1f / Arm.MAX_ARMS, gsm.saveData.GetArmsProgression(), 5);
        Host.Run(0.5f);
        // At 0.5 s it is between the ends; by 1.1 s it rests at 0 and reports visible.
        Assert.InRange(rt.anchoredPosition.x, -99f, -1f);
        Host.Run(0.6f);
        Assert.True(arm.IsVisible());
        Assert.Equal(0f, rt.anchoredPosition.x, 3);

        // AnimateOut returns it to -100 within 0.6 s.
        arm.AnimateOut();
        Host.Run(0.6f);
        Assert.False(arm.IsVisible());
        Assert.Equal(-100f, rt.anchoredPosition.x, 3);
    }

    [Fact]
    public void DVDLogoCornerHitTriggersTheAchievement()
    {
        Host.Reset();
        GameStateManager gsm = Scene.Hub();
        // Equal free space on both axes (200 x 200), so the first bounces land in the same frame.
        RectTransform logo = Scene.Rect("Logo", Scene.Rect("Screen", null, 300f, 250f), 100f, 50f);
        logo.gameObject.SetActive(false);
        DVDLogo dvd = logo.gameObject.AddComponent<DVDLogo>();
        dvd.rect = logo;
        dvd.speed = 100f;
        logo.gameObject.SetActive(true);
        SocialManager.AchievementHolder corner() => gsm.social.GetAchievement(SocialManager.AchievementEnum.DVDCorner);

        // Half a second in steps of 0.1 s: no edge reached yet.
        Host.Run(0.5f, 0.1f);
        Assert.False(corner().IsUnlocked());
        // Halfway from the centre to the edges it heads for: inset 50 plus half its size.
        Assert.Equal(100f, Mathf.Abs(logo.anchoredPosition.x), 3);
        Assert.Equal(75f, Mathf.Abs(logo.anchoredPosition.y), 3);
        // By 1 s the first bounces have come on both axes in the same frame, so the corner unlocks
        // and is logged with iteration 0.
        Host.Run(0.5f, 0.1f);
        Assert.True(corner().IsUnlocked());
        Assert.Contains("Log: Corner Achieved!  Iter: 0", Host.Log);
    }
}
