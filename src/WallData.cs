/*
 * Four per-wall flags, made as assets from the editor's create menu; the example sets canRun.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New Wall", menuName ="ScriptableObjects/Wall", order =1)]
public class WallData : ScriptableObject
{
    public bool canRun;
    public bool sticky;
    public bool canHold;
    public bool resetsJump;
 
}
