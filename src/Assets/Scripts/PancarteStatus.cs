/*
 * Holds an inspector-set integer ID for other scripts to read.
 */
using UnityEngine;

public class PancarteStatus : MonoBehaviour {

    public int ID;
}
