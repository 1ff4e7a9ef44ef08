/*
 * While the watched button is held, the image flickers between its starting colour and flashColor
 * with a new random blend every frame. When the button is released the image returns to its
 * starting colour.
 */
using UnityEngine;
using UnityEngine.UI;

public class FlashOnIsButtonPressed : MonoBehaviour
{
    [SerializeField]
    protected Image imageToColor;
    public IsButtonPressed listeningTo;
    private Color neutralColor = Color.black;
    public Color flashColor = new Color(0.1f, 0, 0);

    private void Start()
    {
        if (imageToColor == null)
        {
            imageToColor = GetComponent<Image>();
        }
        // The starting colour is captured once, so later outside changes to the image colour are
        // overwritten on the next frame.
        neutralColor = imageToColor.color;

    }

    private void Update()
    {
        // With nothing to watch, the component turns itself off.
        if (listeningTo == null)
        {
            this.enabled = false;
            return;
        }

        if (listeningTo.IsPressed)
        {
            imageToColor.color = Color.Lerp(neutralColor, flashColor, Random.value);
        }
        else
        {
            imageToColor.color = neutralColor;
        }
    }
}
