/*
 * Counts note-tagged colliders inside this trigger and reports a miss when a lane key is pressed
 * while none are inside. Notes leaving the trigger are dropped from their lane list, so key
 * lookups no longer find them.
 */
using System.Collections.Generic;
using UnityEngine;

public class HitboxObject : MonoBehaviour
{
    public KeyCode blueNote = KeyCode.A;
    public KeyCode blue2nd = KeyCode.LeftArrow;
    public KeyCode pinkNote = KeyCode.D;
    public KeyCode pink2nd = KeyCode.RightArrow;

    int notesInHitBox = 0;
    Vector3 offSet;

    // Update is called once per frame
    void Update()
    {
        
        if(GameManager.instance.startPlaying)
        {
            if (Input.GetKeyDown(blueNote) || Input.GetKeyDown(blue2nd))
            {
                // Either lane's keys count as a miss here if no note of any lane is in the box.
                if(notesInHitBox <= 0)
                {
                    GameManager.instance.NoteMissed();
                }
            }

            if (Input.GetKeyDown(pinkNote) || Input.GetKeyDown(pink2nd))
            {
                if (notesInHitBox <= 0)
                {
                    GameManager.instance.NoteMissed();
                }
            }
        }
        
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.tag== "note")
        {
            notesInHitBox++;
        }
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        if (other.tag == "note")
        {
            notesInHitBox--;

            // kindOfNote true marks a right-lane note, matching NoteObject.Awake.
            if (other.GetComponent<NoteObject>().kindOfNote)
           {
               NoteContainer.rightNoteList.Remove(other.GetComponent<NoteObject>());
           }
           else
           {
               NoteContainer.leftNoteList.Remove(other.GetComponent<NoteObject>());
           }
        }
    }
}
