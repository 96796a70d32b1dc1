/*
 * Sends a single particle note from a spawn point straight to a target and plays spawnClip on each
 * spawn. Spawn clones the template note under this object and wraps it in a group object that it
 * returns to the caller and tracks in showFllowParticlesList. Each Update moves every note along
 * its path and destroys it on arrival. A group is dropped once it has no notes left and waitTime
 * has passed since it spawned, and its isOver flag, which the caller can read on the returned
 * object, is set at that point.
 */
using UnityEngine;
using System.Collections.Generic;

public class FllowLineParticles : MonoBehaviour
{
    private static FllowLineParticles _inter;
    public Transform particleNote;
    public AudioClip spawnClip;
    private List<Transform> hideParticleNotes = new List<Transform>();
    private List<ShowFllowParticles> showFllowParticlesList = new List<ShowFllowParticles>();

    public static FllowLineParticles inter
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
            // Removing inside the loops is paired with j-- and i-- so the element that shifts into
            // the freed index is not skipped.
            for (int i = 0; i < showFllowParticlesList.Count; i++)
            {
                ShowFllowParticles showFllowParticle = showFllowParticlesList[i];
                for (int j = 0; j < showFllowParticle.moveNotes.Count; j++)
                {
                    MoveNote moveNote = showFllowParticle.moveNotes[j];
                    Vector3 nowPosition = moveNote.note.transform.position;
                    Vector3 targetPosition = moveNote.targetPosition;
                    // Unity's Vector3 == allows a tiny tolerance; because value is clamped to 1
                    // the note lands exactly on the path end, so this matches on the frame after
                    // arrival.
                    if (nowPosition == targetPosition)
                    {
                        moveNote.note.gameObject.SetActive(false);
                        showFllowParticle.moveNotes.Remove(moveNote);
                        j--;
                        // Notes here are destroyed, not returned to hideParticleNotes.
                        Destroy(moveNote.note.gameObject);
                    }
                    else
                    {
                        // Doubling deltaTime makes the trip take 0.5 s: at 60 fps value grows by
                        // about 0.033 a frame and clamps at 1 after 30 frames.
                        moveNote.value += Time.deltaTime * 2f;
                        moveNote.value = moveNote.value > 1f ? 1f : moveNote.value;
                        // With a two-point path the note moves along the straight segment from
                        // spawn to target.
                        Vector3 pathPosition = iTween.PointOnPath(moveNote.path, moveNote.value);
                        moveNote.note.transform.position = pathPosition;
                    }
                }
                if (showFllowParticle.moveNotes.Count <= 0)
                {
                    // waitTime counts from spawn, not from arrival: with a 0.5 s trip and waitTime
                    // 1, the group leaves the list about 1 s after Spawn.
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
    public ShowFllowParticles Spawn(Vector3 spawnPosition, Vector3 targetVectors)
    {
        List<MoveNote> showMoveNotes = new List<MoveNote>();

        AudionManger.inter.Play(spawnClip, false, false);

        MoveNote moveNote = new MoveNote();

        Transform showNote = null;
        if (showNote == null)
        {
            GameObject note = NGUITools.AddChild(gameObject, particleNote.gameObject);
            showNote = note.transform;
            // The clone is activated explicitly because the template was deactivated in Start.
            note.SetActive(true);
        }
        showNote.transform.position = spawnPosition;
        showNote.name = "ParticleNote";
        moveNote.note = showNote;
        moveNote.targetPosition = targetVectors;
        moveNote.pointPosition = spawnPosition;

        Vector3 forward = moveNote.targetPosition - spawnPosition;
        Vector3 right = Vector3.left;
        // right 为法线 保证 forward 垂直于 right
        Vector3.OrthoNormalize(ref forward, ref right);

        Vector3 startPos = spawnPosition;
        Vector3 endPos = moveNote.targetPosition;
        moveNote.path = new Vector3[] { startPos, endPos };
        showMoveNotes.Add(moveNote);

        ShowFllowParticles showFllowParticle = new ShowFllowParticles();
        showFllowParticle.pointPosition = spawnPosition;
        showFllowParticle.moveNotes.AddRange(showMoveNotes);
        showFllowParticle.noteTime = Time.time;
        showFllowParticle.waitTime = 1f;
        showFllowParticle.isShow = true;
        showFllowParticlesList.Add(showFllowParticle);

        return showFllowParticle;
    }

    /// <summary>
    /// Clearing every ParticleSystem under the note drops the particles it has already emitted
    /// before it goes into hideParticleNotes.
    /// </summary>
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
    /// Handle for one spawn: noteTime is the spawn time, waitTime is the least time before removal,
    /// and isOver is set when Update drops the group.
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
    /// One moving note; value is its 0..1 fraction along path, and reaching targetPosition ends its
    /// trip.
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
