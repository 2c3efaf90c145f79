using UnityEngine;

public class Tweak_DeadHusbandLight : MonoBehaviour
{
  float m = 0;

  void Update()
  {
    Light lt = GetComponent<Light>();
    m += Time.deltaTime;
    // Red rises from 0 to 1 and back, one second each way.
    float checkpoint = Mathf.PingPong(m, 1);
    lt.color = new Color(checkpoint, 0, 0, 1);
  }
}
