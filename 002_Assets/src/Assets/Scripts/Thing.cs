/*
 * Spins the model about Y at 20 degrees per second while in Game state, wrapping the angle to
 * 0–360.
 */
using UnityEngine;

public class Thing : MonoBehaviour {
    public GameObject model;

    float angle;

    void FixedUpdate () 
	{
        if(Game.Instance.state == Game.GameState.Game){
            angle = Mathf.Repeat(angle + Time.fixedDeltaTime * 20, 360);
            model.transform.localRotation = Quaternion.Euler(new Vector3(0, angle, 0));
        }
	}
}
