using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class SpriteAnimation : MonoBehaviour {

    SpriteRenderer _spriteRenderer;
    public SpriteRenderer spriteRenderer {
        get {
            if (!_spriteRenderer) {
                _spriteRenderer = GetComponent<SpriteRenderer>();
            }
            return _spriteRenderer;
        }
    }

    public List<Sprite> frames;
    public float fps = 30f;

    float frame;

    /// <summary>
    /// The frame position accumulates, so a changing fps (set each frame by Granat and
    /// HandleDynamics) speeds up or slows down the cycle without jumping.
    /// </summary>
    void Update() {
        frame = Mathf.Repeat(frame + fps * Time.deltaTime, frames.Count);
        spriteRenderer.sprite = frames[Mathf.Min(Mathf.FloorToInt(frame), frames.Count - 1)];
    }
}
