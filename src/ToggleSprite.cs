/*
 * Each LateUpdate sets the SpriteRenderer's sprite from isEnabled, enabledSprite or
 * disabledSprite.
 */
using UnityEngine;

public class ToggleSprite : MonoBehaviour
{
    public Sprite disabledSprite;
    public Sprite enabledSprite;
    public bool isEnabled;

    private void LateUpdate()
    {
        GetComponent<SpriteRenderer>().sprite = isEnabled ? enabledSprite : disabledSprite;
    }
}
