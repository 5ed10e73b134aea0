/*
 * Base for anything placed on a Track, keeping its place as node index plus segment progress and
 * setting its transform from those. One of the SetPos overloads must run first to set the track
 * that Move and MoveAwayFromOthers advance along.
 */
using UnityEngine;

public abstract class TrackItem : MonoBehaviour
{
    const float MIN_TRACK_ITEM_SEPARATION_SQUARED = TrackManager.MIN_TRACK_ITEM_SEPARATION * TrackManager.MIN_TRACK_ITEM_SEPARATION;

    [System.NonSerialized]
    public int nodeIndex;

    [System.NonSerialized]
    public float normSegProgress;

    [System.NonSerialized]
    public Track track;

    [System.NonSerialized]
    public float collisionRadius;

    [System.NonSerialized]
    public float collisionRadiusSquared;

    public bool IsCollidingWith(TrackItem other)
    {
        // Uses only the other item's radius, so a.IsCollidingWith(b) and b.IsCollidingWith(a) can
        // differ.
        return MathHelper.DistanceSquared(transform.position, other.transform.position) < other.collisionRadiusSquared;
    }

    public virtual void Move(float distance)
    {
        track.IncSegDist(ref normSegProgress, ref nodeIndex, distance);
        SetPos(nodeIndex, normSegProgress);
    }
    
    public void MoveAwayFromOthers ()
    {
        foreach (Obstacle other in TrackManager.Instance.obstacles)
        {
            if (other == this)
                continue;
            
            // Any obstacle closer than 0.75 (squared 0.5625) pushes this item 0.1 forward and
            // restarts the scan, repeating until none is that close.
            if (MathHelper.DistanceSquared(other.transform.position, transform.position) < MIN_TRACK_ITEM_SEPARATION_SQUARED)
            {
                Move(0.1f);
                MoveAwayFromOthers ();
                break;
            }
        }
    }

    public virtual void SetPos(int nodeIndex, float normSegProgress, Track track = null,
 bool moveAwayFromOthers = false)
    {
        // A null or destroyed track argument keeps the current one.
        if (track)
            this.track = track;

        this.nodeIndex = nodeIndex;
        this.normSegProgress = normSegProgress;
		transform.position = this.track.GetPos(nodeIndex, normSegProgress);
		transform.eulerAngles = this.track.GetAngles(nodeIndex, normSegProgress);

        if (moveAwayFromOthers)
            MoveAwayFromOthers();
    }

public void SetPos(float distance, Track track = null, bool moveAwayFromOthers = false)
    {
        if (track)
            this.track = track;

        // Converts distance from node 0 into node index and progress before placing.
        this.track.GetNodeIndexAndSegProgress(distance, out this.nodeIndex, out this.normSegProgress);
        SetPos(this.nodeIndex, this.normSegProgress, this.track, moveAwayFromOthers);
    }

}
