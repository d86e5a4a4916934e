/*
 * A component holding a string path, limited to one per GameObject.
 */
using UnityEngine;

[System.Serializable]
[UnityEngine.SerializeField]
[UnityEngine.DisallowMultipleComponent]
public class SavingObject : MonoBehaviour
{
    public string path;
    }
