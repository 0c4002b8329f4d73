/*
 * Each frame moves the object to the point GeometryUtils.LinesIntersect gives for the two pairs of
 * points; assigning that Vector2 sets z to 0.
 */
using UnityEngine;

public class PositionFromLineIntersection : MonoBehaviour {

    public GameObject line2Point1;
    public GameObject line2Point2;
    public GameObject line1Point1;
    public GameObject line1Point2;

    void Start() {
        
    }

    void Update() {
        Vector2 point;
        GeometryUtils.LinesIntersect(line1Point1.transform.position, line1Point2.transform.position, line2Point1.transform.position, line2Point2.transform.position, out point);

        transform.position = point;
    }
}
