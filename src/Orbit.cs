/*
 * Moves the object around target on an ellipse, with a sine bob and a constant spin. It shrinks
 * toward the top of the ellipse and sorts behind target there, and in front of it below.
 */
using UnityEngine;

public class Orbit : MonoBehaviour {
    SpriteRenderer _spriteRenderer;
    public SpriteRenderer spriteRenderer {
        get {
            if (!_spriteRenderer) {
                _spriteRenderer = GetComponent<SpriteRenderer>();
            }
            return _spriteRenderer;
        }
    }

    public Transform target;

    public Vector2 ellipseRadius = Vector2.one;
    public float rotationSpeed = 720f;

    float angle;

    public int sortOffset = 1;

    void Start() {
        Vector3 initPos = transform.position - target.position;
        // The start angle comes from the placed offset, so the orbit begins in that direction.
        angle = Mathf.Atan2(initPos.y, initPos.x);
        transform.rotation = Quaternion.Euler(0f, 0f, Random.Range(0, 360));
        verticalSineAngle = Random.Range(0f, Mathf.PI * 2f);
    }

    public float verticalWaveFrequency = 1f;
    public float verticalAmplitude = 0.2f;

    float verticalSineAngle;

    void Update() {
        verticalSineAngle += verticalWaveFrequency * Time.deltaTime * Mathf.PI * 2f;
        angle += Mathf.Deg2Rad * rotationSpeed * Time.deltaTime;

        Vector3 pos = new Vector3(ellipseRadius.x * Mathf.Cos(angle), ellipseRadius.y * Mathf.Sin(angle), 0f);
        Vector3 verticalPos = Mathf.Sin(verticalSineAngle) * Vector3.up * verticalAmplitude;

        // The scale is 0.5 at the top (pos.y = ellipseRadius.y) and 1 at the bottom.
        transform.localScale = Vector3.one * Mathf.Lerp(0.5f, 1f, Mathf.InverseLerp(ellipseRadius.y, -ellipseRadius.y, pos.y));
        transform.position = target.position + pos + verticalPos;
        // The upper half gives -sortOffset; a pos.y of 0 or below gives +sortOffset, since Sign(0)
        // is 1.
        spriteRenderer.sortingOrder = target.GetComponent<SpriteRenderer>().sortingOrder + (int)Mathf.Sign(-pos.y) * sortOffset;
        transform.rotation *= Quaternion.Euler(0f, 0f, Time.deltaTime * 300f);
    }
}
