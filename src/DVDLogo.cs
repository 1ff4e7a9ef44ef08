/*
 * Bounces a UI rect around inside its parent and triggers an achievement when it hits a corner.
 * Each axis keeps an inset from the edge it is heading toward, and up and left pick which edge
 * that is. The inset shrinks at speed units per second. On reaching zero, the axis flips to the
 * opposite edge and the inset becomes the gap on that side, so the rect keeps its place and moves
 * back.
 */
using System.Collections.Generic;
using UnityEngine;

public class DVDLogo : MonoBehaviour
{
    public RectTransform parentRect;
    public RectTransform rect;
    protected bool up;
    protected bool left;
    private int counter = 0;

    //cached values.
    private Vector2 dims = new Vector2();
    private Vector2 insets = new Vector2();
    
    public float speed = 5.0f;
    public List<Vector2> bounces = new List<Vector2>();

    // Start is called before the first frame update
    void Start()
    {
        if (rect == null)
        {
            rect = GetComponent<RectTransform>();
        }
        
        if (parentRect == null)
        {
            parentRect = rect.parent.GetComponent<RectTransform>();
        }

        dims.Set(rect.rect.width, rect.rect.height);
        // Starts centred: a 100-wide logo in an 800-wide parent gets an inset of 350 on each side.
        insets.Set((parentRect.rect.width - dims.x)/2.0f, (parentRect.rect.height- dims.y)/2.0f);
        up = Random.value > 0.5f;
        left = Random.value > 0.5f;
    }

    void OnEnable()
    {
        //each time we enable, reset. Before Start has found an unassigned parent, Start sets them.
        if (parentRect != null)
            insets.Set((parentRect.rect.width - dims.x) / 2.0f, (parentRect.rect.height - dims.y) / 2.0f);
        counter = 0;
    }

    private bool UpdateInsetX()
    {
        insets.x -= Time.deltaTime * speed;
        if(insets.x <= 0.0f)
        {
            left = !left;
            // Parent width minus own width measures the same spot from the other edge, 700 in that
            // example.
            insets.x = parentRect.rect.width - dims.x;
            return true;
        }

        return false;
    }

    private bool UpdateInsetY()
    {
        insets.y -= Time.deltaTime * speed;
        if(insets.y <= 0.0f)
        {
            up = !up;
            insets.y = parentRect.rect.height - dims.y;
            return true;
        }

        return false;
    }

    // Update is called once per frame
    void Update()
    {
        bool corner = UpdateInsetX();
        // The compound & does not short-circuit, so the Y inset still moves when X did not bounce;
        // corner is true only when both axes bounce in the same frame.
        corner &= UpdateInsetY();
        rect.SetInsetAndSizeFromParentEdge(up ? RectTransform.Edge.Top : RectTransform.Edge.Bottom, insets.y, dims.y);
        rect.SetInsetAndSizeFromParentEdge(left ? RectTransform.Edge.Left : RectTransform.Edge.Right, insets.x, dims.x);

        if (corner)
        {
            GameStateManager.Log("Corner Achieved!  Iter: " + counter, gameObject);

            // The achievement is skipped when no game-state manager or social manager exists.
            if(GameStateManager.Get(false) != null && GameStateManager.Get(false).social != null)
            {
                GameStateManager.Get(false).social.TriggerAchievement(SocialManager.AchievementEnum.DVDCorner);
            }
        }
    }
}
