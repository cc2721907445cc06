/*
 * Empty behaviour: its constructor, Start and Update do nothing.
 */
using UnityEngine;
using System.Security.Cryptography;

public class TreeToMesh : MonoBehaviour {

	public TreeToMesh () {
	}

	void Start () {
		
	}


	void Update () {
		
	}
}
