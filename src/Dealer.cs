/*
 * Component whose Start and Update do no work.
 */
using UnityEngine;

public class Dealer : MonoBehaviour
{
    void Start()
    {
        
    }
    
    void Update()
    {
        
    }
}
