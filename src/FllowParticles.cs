/*
 * Sends one pooled particle note from a spawn point to each of several targets along a curved path
 * and plays spawnClip once per spawn. Spawn takes notes from hideParticleNotes and clones the
 * template only when that list is empty. It builds a five-point path for each target and groups
 * the notes in the object it returns, which is also tracked in showFllowParticlesList. Update
 * advances each note and returns it to the pool through HideParticle on arrival. A group is
 * dropped, with isOver set, once it is empty and waitTime has passed since spawn.
 */
using UnityEngine;
using System.Collections.Generic;

public class FllowParticles : MonoBehaviour
{
    private static FllowParticles _inter;
    public Transform particleNote;
    public AudioClip spawnClip;
    private List<Transform> hideParticleNotes = new List<Transform>();
    private List<ShowFllowParticles> showFllowParticlesList = new List<ShowFllowParticles>();

    public static FllowParticles inter
    {
        get
        {
            return _inter;
        }
    }

    void Awake()
    {
        _inter = this;
    }

    // Use this for initialization
    void Start()
    {
        hideParticleNotes.Add(particleNote);
        particleNote.gameObject.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
        if (showFllowParticlesList.Count > 0)
        {
            for (int i = 0; i < showFllowParticlesList.Count; i++)
            {
                ShowFllowParticles showFllowParticle = showFllowParticlesList[i];
                // j-- and i-- after a removal keep the loops from skipping the element that shifts
                // down into the freed index.
                for (int j = 0; j < showFllowParticle.moveNotes.Count; j++)
                {
                    MoveNote moveNote = showFllowParticle.moveNotes[j];
                    Vector3 nowPosition = moveNote.note.transform.position;
                    Vector3 targetPosition = moveNote.targetPosition;
                    if (nowPosition == targetPosition)
                    {
                        moveNote.note.gameObject.SetActive(false);
                        // HideParticle clears the note's particles and pools it for the next
                        // Spawn.
                        HideParticle(moveNote.note);
                        showFllowParticle.moveNotes.Remove(moveNote);
                        j--;
                    }
                    else
                    {
                        // Advancing by deltaTime makes each trip take 1 s; clamping at 1 puts the
                        // note exactly on endPos, so the equality check above matches on the next
                        // frame.
                        moveNote.value += Time.deltaTime;
                        moveNote.value = moveNote.value > 1f ? 1f : moveNote.value;
                        Vector3 pathPosition = iTween.PointOnPath(moveNote.path, moveNote.value);
                        moveNote.note.transform.position = pathPosition;
                    }
                }
                if (showFllowParticle.moveNotes.Count <= 0)
                {
                    if (Time.time - showFllowParticle.noteTime >= showFllowParticle.waitTime)
                    {
                        showFllowParticle.isOver = true;
                        showFllowParticlesList.RemoveAt(i);
                        i--;
                    }
                }
            }
        }
    }
    /// <summary>
    /// An empty targetVectors still plays the clip and yields a group with no notes, which Update
    /// drops once 1 s has passed.
    /// </summary>
    public ShowFllowParticles Spawn(Vector3 spawnPosition, List<Vector3> targetVectors)
    {
        List<MoveNote> showMoveNotes = new List<MoveNote>();

        AudionManger.inter.Play(spawnClip, false, false);
        for (int i = 0; i < targetVectors.Count; i++)
        {
            MoveNote moveNote = new MoveNote();

            Transform showNote = null;
            // Reuses a pooled note first and makes a clone only when the pool is empty, so the
            // number of notes grows only to the most that are in flight at once.
            if (hideParticleNotes.Count > 0)
            {
                showNote = hideParticleNotes[0];
                showNote.gameObject.SetActive(true);
                hideParticleNotes.Remove(showNote);
            }
            if (showNote == null)
            {
                GameObject note = NGUITools.AddChild(gameObject, particleNote.gameObject);
                showNote = note.transform;
            }
            showNote.transform.position = spawnPosition;
            showNote.name = "ParticleNote:" + i;
            moveNote.note = showNote;
            moveNote.targetPosition = targetVectors[i];
            moveNote.pointPosition = spawnPosition;

            Vector3 forward = moveNote.targetPosition - spawnPosition;
            Vector3 right = Vector3.left;
            // right 为法线 保证 forward 垂直于 right
            Vector3.OrthoNormalize(ref forward, ref right);

            // Control points are scaled by the spawn-to-target distance. Example: spawn (0,0,0)
            // and target (0,4,0) give forward (0,1,0), right (-1,0,0) and distance 4. The path
            // then runs (0,0,0), (-1,0,0), (0,-2,0), (3,0,0), (0,4,0): a small swing left, a dip
            // away from the target, a wider swing right, then the target.
            float distance = Vector3.Distance(moveNote.pointPosition, moveNote.targetPosition);
            Vector3 startPos = spawnPosition;
            Vector3 spawnPoint = spawnPosition + right * distance * 0.25f;
            Vector3 belowPoint = spawnPosition + -forward.normalized * distance * 0.5f;
            Vector3 middlePoint = spawnPosition + -right * distance * 0.75f;
            Vector3 endPos = moveNote.targetPosition;
            // iTween.PointOnPath follows a smooth curve through these points, so value 0 gives
            // startPos and 1 gives endPos.
            moveNote.path = new Vector3[] { startPos, spawnPoint, belowPoint, middlePoint, endPos };
            showMoveNotes.Add(moveNote);

        }

        ShowFllowParticles showFllowParticle = new ShowFllowParticles();
        showFllowParticle.pointPosition = spawnPosition;
        showFllowParticle.moveNotes.AddRange(showMoveNotes);
        showFllowParticle.noteTime = Time.time;
        showFllowParticle.waitTime = 1f;
        showFllowParticle.isShow = true;
        showFllowParticlesList.Add(showFllowParticle);

        return showFllowParticle;
    }

    void HideParticle(Transform hideTran)
    {
        ParticleSystem[] particles = hideTran.GetComponentsInChildren<ParticleSystem>();
        for (int i = 0; i < particles.Length; i++)
        {
            particles[i].Clear();
        }

        hideParticleNotes.Add(hideTran);
    }

    /// <summary>
    /// Handle returned by Spawn; isOver becomes true when Update removes the group, noteTime is the
    /// spawn time, and waitTime is the least time before removal.
    /// </summary>
    public class ShowFllowParticles
    {
        public bool isShow;
        public bool isOver;
        public Vector3 pointPosition;
        public float waitTime;
        public float noteTime;
        public List<MoveNote> moveNotes = new List<MoveNote>();
    }

    /// <summary>
    /// One note in flight; value is its 0..1 fraction along path.
    /// </summary>
    public class MoveNote
    {
        public Transform note;
        public Vector3 targetPosition;
        public Vector3[] path;
        public Vector3 pointPosition;
        public float value;
    }
}
