/*
 * Places task checkpoints in the world and clears them away. SpawnOnRoad and SpawnOnTerrain search
 * for a clear random spot near a point, then hand it to SpawnAt. SpawnAt builds the checkpoint
 * through GetCustomWaypoint and parents it under parentObject, so CleanUp can later destroy it.
 * GetDistance measures path length over the NavMesh, and DropItem places an item that clears
 * itself once the player moves away.
 */
using UnityEngine;
using System.Collections.Generic;

public class TaskHelper : MonoBehaviour {

    public LayerMask roadLayer;
    public LayerMask terrainLayer;
    public LayerMask dontCollideWithLayers;

    public Transform parentObject;

    public GameObject litCheckpointPrefab;
    public GameObject emptyCheckpointPrefab;

    /// <summary>
    /// The search widens by 5 until a road collider exists. It then picks a random clear spot on
    /// that road at least half the search radius from origPos, or on the tenth piece redrawn when
    /// none so far lay that far.
    /// </summary>
    public GameObject SpawnOnRoad(GameObject prefab, Vector3 origPos, float radius, bool isLit)
    {
        GameObject[] posPoints;
        Vector3 pickupPos = Vector3.zero;
        float tempRadius = radius;

        // posPoints holds the object of each road collider within the radius; Vector3.zero in
        // pickupPos means no spot has been found yet.
        posPoints = GetPossibleSpawnPoints(origPos, tempRadius, roadLayer);

        while (posPoints.Length == 0)
        {
            tempRadius += 5;
            posPoints = GetPossibleSpawnPoints(origPos, tempRadius, roadLayer);
        }

        while(pickupPos == Vector3.zero)
        {
            GameObject point = posPoints[Random.Range(0, posPoints.Length)];
            Vector3 location = GetObjectCenter(point);

            int draws = 0;
            // The post-increment allows up to ten redraws; with a radius of 20, a piece whose
            // centre lies under 10 units away is redrawn.
            while (Vector3.Distance(origPos, location) < (tempRadius * 0.5f) && draws++ < 10)
            {
                point = posPoints[Random.Range(0, posPoints.Length)];
                location = GetObjectCenter(point);
            }

            Vector3 bounds = GetObjectBounds(point);
            // Extents are half-sizes, so the offset spans the whole bounding box in x and z, while
            // y stays at the piece's centre height.
            Vector3 spawnPoint = new Vector3(location.x + Random.Range(-bounds.x, bounds.x), location.y, location.z + Random.Range(-bounds.z, bounds.z));
            int count = 0;

            // A spot is rejected if a 1-unit sphere touches dontCollideWithLayers or a line from
            // 50 units above hits them. After 10 retries the spot is dropped and the outer loop
            // picks another road piece.
            while ((Physics.CheckSphere(spawnPoint, 1.0f, dontCollideWithLayers) || Physics.Linecast(spawnPoint + (Vector3.up * 50), spawnPoint, dontCollideWithLayers)) && count < 10)
            {
                count++;
                spawnPoint = new Vector3(location.x + Random.Range(-bounds.x, bounds.x), location.y, location.z + Random.Range(-bounds.z, bounds.z));
            }

            if (count < 10)
                pickupPos = spawnPoint;
        }

        return SpawnAt(pickupPos, prefab, isLit);
    }

    public GameObject SpawnOnTerrain(GameObject prefab, Vector3 origPos, float radius, bool isLit = true)
    {
       Vector3[] posPoints;
       Vector3 pickupPos = Vector3.zero;
       float tempRadius = radius;

       // Each pass draws a fresh ring of points at tempRadius and tries 10 of them; if all fail,
       // the ring grows by 5 units.
       while(pickupPos == Vector3.zero)
       {
           RaycastHit hit;
           posPoints = GetPossibleSpawnPoints(origPos, tempRadius);
           int count = 0;

           while (posPoints.Length == 0)
           {
               tempRadius += 5;
               posPoints = GetPossibleSpawnPoints(origPos, tempRadius);
               count++;

               if (count > 20)
               {
                   count = -10;
                   tempRadius = radius*0.5f;
               }
           }

           count = 0;
           while (pickupPos == Vector3.zero && count < 10)
           {
               Vector3 point = posPoints[Random.Range(0, posPoints.Length)];
               count++;

               // A point must be free of dontCollideWithLayers within 1 unit and above, yet lie
               // within 1 unit of terrain, since circle points keep origPos's height.
               if (!Physics.CheckSphere(point, 1.0f, dontCollideWithLayers) && 
                !Physics.Linecast(point + (Vector3.up * 100), point, dontCollideWithLayers) && Physics.CheckSphere(point, 1.0f, terrainLayer))
               {
                   pickupPos = point;

                   // Snaps y to the terrain surface hit from 100 units above, ignoring triggers.
                   if(Physics.Linecast(point + (Vector3.up * 100), point, out hit, terrainLayer, QueryTriggerInteraction.Ignore))
                   {
                       pickupPos.y = hit.point.y;
                   }
               }
           }

           tempRadius += 5;
       }

        return SpawnAt(pickupPos, prefab, isLit);
    }

    GameObject[] GetPossibleSpawnPoints(Vector3 origPos, float radius, LayerMask spawnLayer)
    {
        // An object with several colliders on the layer is listed once per collider, which raises
        // its chance of being drawn.
        Collider[] cols = Physics.OverlapSphere( origPos, radius, spawnLayer );
        List<GameObject> points = new List<GameObject>();
        
        if( cols.Length > 0 ) {
			
			for( int i = 0; i < cols.Length; i++ ) {
				points.Add( cols[ i ].gameObject );
			}
		}
        
		return points.ToArray();
    }

    Vector3[] GetPossibleSpawnPoints(Vector3 origPos, float radius)
    {
        List<Vector3> points = new List<Vector3>();

        // Random.Range with int arguments starts at a whole degree from 0 to 359, so at least one
        // point comes back; a start of 352 gives only the angles 352 and 357.
        for (float angle = Random.Range(0, 360); angle < 360; angle += 5)
        {

            points.Add(GetCirclePoint(origPos, radius, angle));
        }

        return points.ToArray();
    }

    Vector3 GetCirclePoint(Vector3 center, float radius, float angle)
    {
        Vector3 pos;

        // Sine on x and cosine on z put angle 0 along +z and angle 90 along +x; radius 10 at 90
        // degrees gives center + (10, 0, 0).
        pos.x = center.x + radius * Mathf.Sin(angle * Mathf.Deg2Rad);
        pos.z = center.z + radius * Mathf.Cos(angle * Mathf.Deg2Rad);
        pos.y = center.y;

        return pos;
    }

    Vector3 GetObjectBounds(GameObject go)
    {
        // Renderer bounds are preferred to collider bounds; with neither, the result is zero.
        Renderer ren = go.GetComponent<Renderer>();

        if (ren != null)
        {
            return ren.bounds.extents;
        }
        else
        {
            Collider col = go.GetComponent<Collider>();
            
            if(col != null)
                return col.bounds.extents;
        }
        

        return Vector3.zero;
    }

    Vector3 GetObjectCenter(GameObject go)
    {
        Renderer ren = go.GetComponent<Renderer>();

        if (ren != null)
            return ren.bounds.center;
        else
        {
            Collider col = go.GetComponent<Collider>();

            if (col != null)
                return col.bounds.center;
        }

        return Vector3.zero;
    }

    public GameObject SpawnAt(Vector3 spawnPosition, GameObject prefab, bool isLit = true)
    {
        GameObject pickup = GetCustomWaypoint(prefab, spawnPosition, isLit);
        pickup.transform.SetParent(parentObject);
        return pickup;
    }

    public float GetDistance(Vector3 posA, Vector3 posB)
    {
        NavMeshPath path = new NavMeshPath();
        NavMesh.CalculatePath(posA, posB, -1, path);

        // Partial paths still count up to their last corner. An invalid path, or one with fewer
        // than two corners, returns 0, the same as a zero distance.
        if (path != null && path.status != NavMeshPathStatus.PathInvalid && path.corners.Length > 1)
        {
            float distance = 0;

            for (int i = 1; i < path.corners.Length; i++)
            {

                distance += Vector3.Distance(path.corners[i - 1], path.corners[i]);
            }

            return distance;
        }

        return 0;
    }

    public void CleanUp()
    {
        Transform[] items = parentObject.GetComponentsInChildren<Transform>(true);

        // The list includes inactive objects and starts with parentObject itself, so index 0 is
        // skipped to keep the parent.
        for (int i = 1; i < items.Length; i++)
        {

            Destroy(items[i].gameObject);
        }

        items = null;
    }

    public void DropItem(GameObject prefab, Vector3 position)
    {
        GameObject drop = Instantiate(prefab, position, Quaternion.identity);
        TaskObject taskObject = drop.AddComponent<TaskObject>();
        // The drop is destroyed, or despawned if it carries a pool, once the player is 30 units or
        // more away.
        taskObject.DisableOutOfRange(30.0f, true);
    }

    public GameObject GetCustomWaypoint(GameObject prefab, Vector3 position, bool isLit)
    {
        GameObject wayPoint = null;

        if(isLit)
            wayPoint = Instantiate(litCheckpointPrefab, position, Quaternion.identity);
        else
            wayPoint = Instantiate(emptyCheckpointPrefab, position, Quaternion.identity);

        // A non-null prefab becomes a child 0.5 units above the waypoint with its scale reset to
        // one; null leaves a bare checkpoint.
        if (prefab != null)
        {
            GameObject pickup = Instantiate(prefab);
            pickup.transform.SetParent(wayPoint.transform);
            pickup.transform.localPosition = Vector3.up * 0.5f;
            pickup.transform.localScale = Vector3.one;
        }

        return wayPoint;
    }
}
