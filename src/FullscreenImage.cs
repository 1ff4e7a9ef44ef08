/*
 * Treats a set of sprite renderers as stacked layers: AssignSprite fills the first empty one and
 * ClearSprite empties them all. Start falls back to the child renderers when none were assigned.
 */
using UnityEngine;
using UnityEngine.UI;

public class FullscreenImage : MonoBehaviour {
    [SerializeField] protected SpriteRenderer[] mySprites = new SpriteRenderer[0];

    void Start() {
        if(mySprites.Length <= 0) {
            mySprites = gameObject.GetComponentsInChildren<SpriteRenderer>();
        }
    }

    public void AssignSprite(Sprite newSprite, string overrideLayer = "") {
        if(mySprites.Length <= 0) {
            GameStateManager.LogWarning("[FullscreenImage::AssignSprite] - No SpriteRenderer assigned / found!", this.gameObject);
            return;
        }
        // Only the first renderer with no sprite takes the new one, and the layer changes only for
        // a non-empty override. The warning below means every layer was already filled.
        for(int a = 0; a < mySprites.Length; a++) {
            if(mySprites[a].sprite == null) {
                mySprites[a].sprite = newSprite;
                if(!string.IsNullOrEmpty(overrideLayer)) {
                    mySprites[a].sortingLayerName = overrideLayer;
                }
                return;
            }
        }
        GameStateManager.LogWarning("[FullscreenImage::AssignSprite] - Out of sprite layers!", this.gameObject);
    }

    public void ClearSprite() {
        // Renderers left assigned keep their sorting layer; only the sprites are cleared.
        for(int a = 0; a < mySprites.Length; a++) {
            if(mySprites[a].sprite != null) {
                mySprites[a].sprite = null;
            }
        }
    }
}
