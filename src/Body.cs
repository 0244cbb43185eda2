/*
 * Component that carries one BipedReferences instance, created empty with the component.
 */
using RootMotion;
using UnityEngine;

public class Body : MonoBehaviour
{
    public BipedReferences references = new BipedReferences();
}
