/*
 * Attaches WallData to an object so MovmentController's wall checks use it.
 */
using UnityEngine;

public class Wall : MonoBehaviour
{
    public WallData data;
}
