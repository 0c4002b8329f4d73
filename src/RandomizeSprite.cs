/*
 * On Start, assigns a uniformly random sprite from the list to this object's SpriteRenderer. The
 * int Range excludes Count, so indices run from 0 to Count - 1, and an empty list fails.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class RandomizeSprite : MonoBehaviour {

    SpriteRenderer _spriteRenderer;
    public SpriteRenderer spriteRenderer {
        get {
            if(!_spriteRenderer) {
                _spriteRenderer = GetComponent<SpriteRenderer>();
            }
            return _spriteRenderer;
        }
    }

    public List<Sprite> sprites;

    void Start() {
        spriteRenderer.sprite = sprites[UnityEngine.Random.Range(0, sprites.Count)];
    }

    void Update() {
    }
}
