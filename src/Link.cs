/*
 * Opens the configured address in the platform's default handler on click.
 */
using UnityEngine;

public class Link : MonoBehaviour {
    public string URL = "http://developer.example/factory/";

    public void OnClick()
    {
        Application.OpenURL(URL);
    }
}
