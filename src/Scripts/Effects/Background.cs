/*
 * Parallax backdrop: each frame it sets its local position to the main camera's x and y, negated
 * and divided by backgroundUnitsToNormalUnits, at z 10.
 */
using UnityEngine;

public class Background : MonoBehaviour
{
    public float backgroundUnitsToNormalUnits = 10;

    private void Update()
    {
        Vector3 camPos = Camera.main.transform.position;
        transform.localPosition = new Vector3(-(camPos.x / backgroundUnitsToNormalUnits), -(camPos.y / backgroundUnitsToNormalUnits), 10f);
    }
}
