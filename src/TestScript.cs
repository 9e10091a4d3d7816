/*
 * MonoBehaviour whose Start is empty, so attaching it changes nothing.
 */
using UnityEngine;

public class TestScript : MonoBehaviour {
	
	void Start () {}
}
