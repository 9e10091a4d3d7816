/*
 * Scrolls a material's texture offset every frame at _deltaOffset units per second and resets it
 * to zero when enabled and when destroyed.
 */
using UnityEngine;

public class WaterAnimation : MonoBehaviour {

    [SerializeField]
    Material _waterMaterial = null;

    [SerializeField]
    Vector2 _deltaOffset = Vector2.zero;

    void OnEnable()
    {
        _waterMaterial.mainTextureOffset = Vector2.zero;
    }

	void Update ()
    {
        float x = _waterMaterial.mainTextureOffset.x + _deltaOffset.x * Time.deltaTime;
        float y = _waterMaterial.mainTextureOffset.y + _deltaOffset.y * Time.deltaTime;

        // Wraps by subtracting 1, so an offset of 0.98 plus 0.5 × 0.05 = 1.005 becomes 0.005. Only
        // values of 1 or more are wrapped.
        if (x >= 1)
            x--;

        if (y >= 1)
            y--;

        _waterMaterial.mainTextureOffset = new Vector2(x, y);
    }

    void OnDestroy()
    {
        _waterMaterial.mainTextureOffset = Vector2.zero;
    }
}
