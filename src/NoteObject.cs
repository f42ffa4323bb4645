/*
 * Represents a single scrolling note. It registers itself in its lane's static list when created
 * and is scored once GetInput flags it. It is counted as missed or removed when it touches the
 * tagged bars.
 */
using System.Collections.Generic;
using UnityEngine;

public class NoteObject : MonoBehaviour
{
    public bool readyToDestroy;

    /// <summary>
    /// True places the note in the right lane, false in the left.
    /// </summary>
    public bool kindOfNote;
    KeyCode keyToPress;
    KeyCode secondaryKeyToPress;

    public Transform hitBoxTransform;
    Vector3 offSet;

    public GameObject goodEffect;

    public GameObject perfectEffect;

    public enum HitType { Good, Perfect}

    void Awake()
    {
        // Assumes a HitboxObject exists in the scene; its position is the reference for timing and
        // effects.
        hitBoxTransform = FindObjectOfType<HitboxObject>().gameObject.transform;
        if (kindOfNote)
        {
            keyToPress = KeyCode.RightArrow;
            secondaryKeyToPress = KeyCode.D;  
            NoteContainer.rightNoteList.Add(this);
        }
        else
        {
            NoteContainer.leftNoteList.Add(this);
            keyToPress = KeyCode.LeftArrow;
            secondaryKeyToPress = KeyCode.A;       
        }
    }

    // Update is called once per frame
    void Update()
    {
        
        if(readyToDestroy)
        {
            offSet = new Vector3(hitBoxTransform.position.x - 1.5f, hitBoxTransform.position.y + 1f);


            // The horizontal gap to the hitbox decides the grade, e.g. a gap of 0.3 gives Good and
            // 0.1 gives Perfect.
            if (Mathf.Abs(hitBoxTransform.position.x - transform.position.x) > .22f)
            {
                GameManager.instance.NoteHit(HitType.Good);
                Instantiate(goodEffect, offSet, goodEffect.transform.rotation);
                
            }
            else
            {
                GameManager.instance.NoteHit(HitType.Perfect);
                Instantiate(perfectEffect, offSet, perfectEffect.transform.rotation);
                
            }
            Destroy(gameObject);
        }
        
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.tag == "redbar")
        {
            // Passing the red bar counts a miss once and removes the note from lookups, but the
            // object is not destroyed here.
            Score.amountOfMisses++;
            GameManager.instance.NoteMissed();
            if (kindOfNote)
            {
                NoteContainer.rightNoteList.Remove(gameObject.GetComponent<NoteObject>());
            }
            else
            {
                NoteContainer.leftNoteList.Remove(gameObject.GetComponent<NoteObject>());
            }
        }

        if(other.tag == "deletewall")
        {
            // Removing the note from the list before Destroy keeps the lane lists free of
            // destroyed notes.
            if (kindOfNote)
            {
                NoteContainer.rightNoteList.Remove(gameObject.GetComponent<NoteObject>());
            }
            else
            {
                NoteContainer.leftNoteList.Remove(gameObject.GetComponent<NoteObject>());
            }
            Destroy(gameObject);
        }
    }
}
