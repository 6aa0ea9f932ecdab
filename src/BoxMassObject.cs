/*
 * One box grid cell, reporting whether its MassPos cell in BoxModel.BoxFieldData is marked
 * occupied.
 */
using UnityEngine;

public class BoxMassObject : MonoBehaviour
{
    public Vector2 MassPos;

    public bool IsOverlap()
    {
        return SingletonMonoBehaviour<BoxModel>.Instance.BoxFieldData[(int)MassPos.x, (int)MassPos.y] == 1;
    }
}
