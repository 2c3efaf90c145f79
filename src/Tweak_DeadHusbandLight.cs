/*
 * Pulses the light's red channel between 0 and 1 on a two-second cycle.
 */
using UnityEngine;

public class Tweak_DeadHusbandLight : MonoBehaviour
{
  float elapsed = 0;

  void Update()
  {
    Light lt = GetComponent<Light>();
    elapsed += Time.deltaTime;
    float red = Mathf.PingPong(elapsed, 1);
    lt.color = new Color(red, 0, 0, 1);
  }
}
