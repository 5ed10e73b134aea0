/*
 * Singleton that owns the tracks, spawns obstacles and AI vehicles onto them and finds the track
 * nearest a point. AddTrackItems creates items through GameResourceManager and routes each through
 * AddTrackItem, which destroys those past the end padding, places the rest and files them in the
 * obstacles or vehicles lists that TrackItem.MoveAwayFromOthers reads.
 */
using UnityEngine;
using System.Collections.Generic;

public class TrackManager : MonoBehaviour
{
	const float COLLISION_DIST = 0.01f;
	const float TRACK_ITEMS_START_PADDING = 4;
	const float TRACK_ITEMS_START_PADDING_VEHICLES = 5;
	const float TRACK_ITEMS_END_PADDING = 3;
	const float VEHICLES_DISTANCE = 5;
	public const float MIN_TRACK_ITEM_SEPARATION = 0.75f;
	const float TRACK_ITEMS_DENSITY = 1;
	
	public MeshFilter trackMeshFilter;
	public Transform[] bridgeNodes;
	public Track[] tracks;

	[System.NonSerialized]
	public List<Obstacle> obstacles = new List<Obstacle> ();

	[System.NonSerialized]
	public List<Vehicle> vehicles = new List<Vehicle> ();

	Transform trackItemsContainer;

	EVehicle[] initVehicles = new EVehicle[] { EVehicle.F1, EVehicle.Buggy, EVehicle.Truck };

	[System.NonSerialized]
	public Dictionary<EObstacle, float> trackItemProbs = new Dictionary<EObstacle, float> ()
	{
		{ EObstacle.Barrier, 1 },
		{ EObstacle.Boost, 0.2f },
		{ EObstacle.Pickups, 0.11f }
	};

	static TrackManager _Instance;
	public static TrackManager Instance
	{
		get {
			// Found in the scene on first use and cached; the search repeats if the cached object
			// has been destroyed.
			if (!_Instance)
				_Instance = FindObjectOfType<TrackManager> ();

			return _Instance;
		}
	}

	void Awake ()
	{
		trackItemsContainer = new GameObject ("Track Items").transform;
		trackItemsContainer.parent = transform;
	}

	public void AddTrackItems ()
	{
		// Obstacles go every 0.9 to 1.1 units from distance 4 up to 110, each on a randomly chosen
		// track.
		for (float i = TRACK_ITEMS_START_PADDING; i < 110; i += Random.Range (0.9f, 1.1f) / TRACK_ITEMS_DENSITY)
		{
			Obstacle item = GameResourceManager.Get<Obstacle> ("Obstacle");
			item.type = randomObstacle;
			AddTrackItem (item, i, MathHelper.Choose (tracks));
		}

		for (int i = 0; i < initVehicles.Length; i ++)
		{
			Vehicle vehicle = GameResourceManager.Get<Vehicle> (initVehicles [i]);
			vehicle.isAI = true;
			// Vehicles spread over 5 units from distance 5, at 5, about 6.67 and about 8.33 for
			// three, placed without separation nudging.
			AddTrackItem (vehicle, TRACK_ITEMS_START_PADDING_VEHICLES + VEHICLES_DISTANCE * (i / (float) initVehicles.Length), MathHelper.Choose (tracks), false);
		}
	}

	public void AddTrackItem (TrackItem item, float distance, Track track, bool moveAwayFromOthers = true)
	{
		if (distance > track.length - TRACK_ITEMS_END_PADDING)
		{
			Destroy (item.gameObject);
			return;
		}

		item.SetPos (distance, track, moveAwayFromOthers);
		item.transform.parent = trackItemsContainer;
		if (item is Vehicle)
			vehicles.Add (item as Vehicle);
		else
			obstacles.Add (item as Obstacle);
	}

	public EObstacle randomObstacle
	{
		get {
			EObstacle obstacle;
			// Rejection sampling keeps each drawn type with its probability; if the three types
			// are drawn evenly, Barrier ends up about 76%, Boost 15% and Pickups 8%.
			do {
				obstacle = MathHelper.Choose<EObstacle> ();
			} while (Random.value > trackItemProbs [obstacle]);

			return obstacle;
		}
	}

	public Track GetClosestTrack (Vector3 pos, out int nodeIndex)
	{
		float closestDistance = Mathf.Infinity;
		Track closestTrack = null;
		nodeIndex = 0;
		Vector3 closestNode;

		foreach (Track track in tracks)
		{
			int closestNodeIndex = track.GetClosestNodeIndex (pos);
			
			Vector3 curNode = track.nodes [closestNodeIndex];
			// Compares only each track's nearest node, by squared distance; with no tracks it
			// returns null and nodeIndex 0.
			float dist = MathHelper.DistanceSquared (pos, curNode);
			if (dist < closestDistance)
			{
				closestDistance = dist;
				closestTrack = track;
				closestNode = curNode;
				nodeIndex = closestNodeIndex;
			}
		}

		return closestTrack;
	}

	void OnDrawGizmos ()
	{
		Gizmos.color = new Color (0, 1, 0, 0.3f);
		for (int i = 0; i < bridgeNodes.Length; i ++)
			Gizmos.DrawSphere (bridgeNodes [i].position, COLLISION_DIST);
	}

}
