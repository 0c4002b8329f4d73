using UnityEngine;

/// <summary>
/// The table the sub-scenes play on: fades its sprites and tells where the camera stands for each
/// station along it.
/// </summary>
public class Table : MonoBehaviour {

    public float stationSpacing = 4;

    float _alpha = 1;
    public float alpha {
        get {
            return _alpha;
        }
        set {
            _alpha = value;
            // Inactive sprites are faded too, so objects switched on later show at the table's alpha.
            foreach (SpriteRenderer sprite in GetComponentsInChildren<SpriteRenderer>(true)) {
                Color color = sprite.color;
                color.a = value;
                sprite.color = color;
            }
        }
    }

    public Vector3 GetCameraTargetPos(int n) {
        Vector3 pos = transform.position + Vector3.right * (n * stationSpacing);
        pos.z = Game.mainCameraTransform.position.z;
        return pos;
    }
}
