using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Per-lane registry of live notes. It is static, so it survives scene loads and is cleared when a
/// level is left.
/// </summary>
public static class NoteContainer
{
    public static List<NoteObject> leftNoteList = new List<NoteObject>();
    public static List<NoteObject> rightNoteList = new List<NoteObject>();

    public static GameObject FindClosestLeftNote(Vector3 position, float maxRange)
    {
        GameObject hitObject = null;
        float hitDistance = float.PositiveInfinity;
        for (int i = 0; i < leftNoteList.Count; i++)
        {
            // A note qualifies only if it is within maxRange and closer than the best so far, so
            // ties keep the earlier entry. Returns null for an empty lane or when no note is in
            // range.
            if(Vector3.Distance(leftNoteList[i].gameObject.transform.position, position) < hitDistance && Vector3.Distance(leftNoteList[i].gameObject.transform.position, position) <= maxRange)
            {
                hitObject = leftNoteList[i].gameObject;
                hitDistance = Vector3.Distance(leftNoteList[i].gameObject.transform.position, position);
            }
        }
        return hitObject;
    }

    public static GameObject FindClosestRightNote(Vector3 position, float maxRange)
    {
        GameObject hitObject = null;
        float hitDistance = float.PositiveInfinity;
        for (int i = 0; i < rightNoteList.Count; i++)
        {
            if (Vector3.Distance(rightNoteList[i].gameObject.transform.position, position) < hitDistance && Vector3.Distance(rightNoteList[i].gameObject.transform.position, position) <= maxRange)
            {
                hitObject = rightNoteList[i].gameObject;
                hitDistance = Vector3.Distance(rightNoteList[i].gameObject.transform.position, position);
            }
        }
        return hitObject;
    }
}
