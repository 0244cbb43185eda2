/*
 * Appends this object's CarInfo entries to the scene CarManager's car list on Awake.
 */
using UnityEngine;
using System.Linq;

public class CarDlc : MonoBehaviour {

    public CarInfo[] cars;

    private CarManager carManager;

    void Awake()
    {
        carManager = FindObjectOfType<CarManager>();

        carManager.cars = carManager.cars.Concat(cars).ToArray();
    }
}
