/*
 * Holds a product id and optional discount settings, with no behaviour of its own.
 */
using UnityEngine;

public class IAP_localizedPrice : MonoBehaviour {

  public string id;
  public bool useDiscount;
  public int discountValue;
  
}
