/*
 * Keeps AI traffic cars spawning around the player. Start creates the "Car" pool and starts
 * SpawnCars, which once a second walks the scene's road pieces. For each piece near enough, while
 * the pool holds fewer cars than the quality's limit, it picks a random node, moves the visibility
 * checker there and waits a frame before handing the node to SpawnCarAt. SpawnCarAt turns down
 * nodes that are visible and close, within 50 units, in the wrong lane or already occupied.
 * GetRandomCar picks the model by weighted retry.
 */
using UnityEngine;
using System.Collections;
using PathologicalGames;
using System.Collections.Generic;
using dalreno;
using DarkTonic.MasterAudio;

public class CarManager : Singleton<CarManager> {
    public LayerMask carLayers;
    public LayerMask exitCarLayers;
    private SpawnPool carPool;
    public VisibilityChecker visibility;

    public CarInfo[] cars;
    public Color[] carColors;
    private Transform player;

    public bool drivable;
    
    void Start() {
        // SpawnCars compares the count of this pool against carMaxCount.
        carPool = PoolManager.Pools.Create("Car");
        player = QualityManager.Instance.Player;
        StartCoroutine("SpawnCars");

        Physics.solverIterationCount = 24;
    }

    IEnumerator SpawnCars() {
        // Road pieces are gathered only once, so pieces added to the scene later are never tried.
        TrafficSystemPiece[] roadPieces = FindObjectsOfType(typeof(TrafficSystemPiece)) as TrafficSystemPiece[];
        while (true) {
            for (int rIndex = 0; rIndex < roadPieces.Length; rIndex++) {
                
                // UT.SqrDistance is compared against UT.Sqr values, so both sides are squared. The
                // extra 10 units let pieces just beyond the car distance still be tried.
                if (carPool.Count < QualityManager.Instance.CurrentQuality.carMaxCount
                    && UT.SqrDistance(roadPieces[rIndex].transform.position, player.position) < UT.Sqr(QualityManager.Instance.CurrentQuality.carDistance + 10)
                    && Application.isPlaying) {
                    TrafficSystemNode tempNode = roadPieces[rIndex].GetRandomNode();

                    if (tempNode != null) {
                        visibility.MoveTo(tempNode.transform.position);
                        // The checker has been moved and a frame has passed before SpawnCarAt
                        // reads IsVisible at the new spot.
                        yield return new WaitForEndOfFrame();

                        SpawnCarAt(tempNode);
                    }
                }
            }
            yield return new WaitForSeconds(1);
        }
    }
    
    void SpawnCarAt(TrafficSystemNode node) {
        if (node == null) return;
        
        Vector3 spawnPos = node.transform.position;
        float distSqr = UT.SqrDistance(spawnPos, player.position);
        // This is positive when the player lies on the node's right side and negative when on its
        // left.
        float facing = Vector3.Dot((player.position - node.transform.position).normalized, node.transform.right);

        // A node is skipped only if it is both visible and within carDistance, so visible nodes
        // farther out still get cars.
        if (visibility.IsVisible()
            && distSqr <= UT.Sqr(QualityManager.Instance.CurrentQuality.carDistance)) return;
        
        if (distSqr > UT.Sqr(50)) {
            // && binds tighter than ||, so this means right-side lanes need the player on the
            // node's right and left-side lanes need the player on its left. A facing of exactly 0
            // passes neither.
            if (facing > 0 && node.m_driveSide == TrafficSystem.DriveSide.RIGHT || facing < 0 && node.m_driveSide == TrafficSystem.DriveSide.LEFT) {

                // Any collider on carLayers within 10 units of the node blocks the spawn.
                bool occupied = Physics.CheckSphere(node.transform.position, 10, carLayers);

                if (!occupied) {
                    AwesomeTrafficAI newCar =
                        (carPool.Spawn(GetRandomCar(), spawnPos, node.transform.rotation))
                        .GetComponent<AwesomeTrafficAI>();

                    // The car's m_offsetPosVal is subtracted from the node position, and the car
                    // is moved there.
                    spawnPos -= newCar.m_offsetPosVal;
                    newCar.transform.position = spawnPos;
                    
                    newCar.m_nextNode = node;
                    newCar.m_velocityMax = Random.Range(TrafficSystem.Instance.m_randVehicleVelocityMin, TrafficSystem.Instance.m_randVehicleVelocityMax);
                    newCar.m_velocity = newCar.m_velocityMax;
                    TrafficSystemNode nextNode = node.GetNextNode(newCar, false, null);
                    if (nextNode != null) {
                        // Points the car from its shifted position toward the node it will drive
                        // to next.
                        newCar.transform.forward = nextNode.transform.position - newCar.transform.position;
                    }

                    newCar.Init(carColors[Random.Range(0, carColors.Length)]);
                }
            }
        }
    }

    private GameObject GetRandomCar() {
        GameObject selected = null;

        // Each try draws an index from the first min(Level + 10, cars.Length) entries and keeps it
        // only if its spawnProbability beats a fresh random r. For example, an entry with 0.25 is
        // accepted on about a quarter of the draws that land on it.
        while (selected == null) {
            float r = Random.Range(0f, 1f);
            int max = WL.Instance.Level + 10;
            if (max > cars.Length) max = cars.Length;
            int index = Random.Range(0, max);

            if (cars[index].spawnProbability > r)
                selected = cars[index].carInfo.gameObject;
        }
        return selected;
    }
}
