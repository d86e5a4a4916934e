/*
 * Fades the roof's sprites out while the player is inside the trigger and back in after they
 * leave, changing alpha by three units per second.
 */
using UnityEngine;

public class House : MonoBehaviour {

  bool hide;
  public GameObject roofGo;
  float alpha = 1;

  void LateUpdate() {
    // Alpha may step just past 0 or 1 on the last frame. After that no branch matches, and the
    // method returns without touching the renderers.
    if (hide && alpha > 0) alpha -= Time.deltaTime * 3;
    else if (!hide && alpha < 1) alpha += Time.deltaTime * 3;
    else return;

    SpriteRenderer[] rens = roofGo.GetComponentsInChildren<SpriteRenderer>();
    for (int i = 0; i < rens.Length; i++)
    {
      rens[i].color = new Color(rens[i].color.r, rens[i].color.g, rens[i].color.b, alpha);
    }
  }

  private void OnTriggerEnter2D(Collider2D collision) {
    if (collision.GetComponent<PlayerController>()) hide = true;
  }

  private void OnTriggerExit2D(Collider2D collision) {
    if (collision.GetComponent<PlayerController>()) hide = false;
  }

}
