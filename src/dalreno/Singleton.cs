/*
 * Gives each derived class one lazily found, scene-wide instance. The first read of Instance
 * searches the scene and keeps the first match, logging an error when there are several. If there
 * is no match, it creates a new named game object carrying the component.
 */
using UnityEngine;

  namespace dalreno 
  {
  public class Singleton<T> : MonoBehaviour 
  where T : MonoBehaviour 
  {
    private static T instance = null;
    
    public static T Instance {
      get {
        if ( null == Singleton<T>.instance ) {
          // FindObjectsOfType returns only active objects, so an inactive instance is not found
          // and a new one is created.
          T[] results = (T[])FindObjectsOfType( typeof(T) );
          if ( 0 != results.Length ) {
            if ( 1 == results.Length ) {
              Singleton<T>.instance = results[0];
            }
            else {
              // When there are duplicates, the first copy stays the instance and the others are
              // destroyed.
              Debug.LogError( "You have more than one "+typeof( T ).Name+" in the scene. You only need 1, it's a singleton!" );
              Singleton<T>.instance = results[0];
              foreach ( T script in results ) {
                if ( script != results[0] ) {
                  Destroy( script.gameObject );
                }
              }
            }
          }
          
          if ( null == Singleton<T>.instance ) {
            GameObject go = new GameObject( "*Manager: "+typeof( T ).Name, typeof( T ) );
            Singleton<T>.instance = go.GetComponent<T>();
          }
        }
        return Singleton<T>.instance;
      }
    }
  }
  }
