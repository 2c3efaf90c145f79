/*
 * Spins the object 30 degrees per second around its own X and Y axes.
 */
using UnityEngine;

public class Tweak_LootOscillate : MonoBehaviour
{
  void FixedUpdate()
  {
    transform.Rotate(Vector3.right * Time.fixedDeltaTime * 30);
    transform.Rotate(Vector3.up * Time.fixedDeltaTime * 30, Space.Self);
  }
}
