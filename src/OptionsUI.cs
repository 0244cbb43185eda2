using UnityEngine;
using UnityEngine.UI;

public class OptionsUI : MonoBehaviour
{
  /// <summary>
  /// Empty handlers; this component does nothing yet.
  /// </summary>
  void Start ()
  {
  }
  
	// Update is called once per frame
  void Update ()
  {
  }

}
