/*
 * Grows a plant on a garden plot. Setting Type to Pumpkin resets the timers and spawns a fresh
 * pumpkin model as a child at 1% scale. FixedUpdate then advances the growth timer while the game
 * is in the Game state, and rescales the model in steps until it reaches full size and IsEnd turns
 * true. Reset reapplies the scale that matches the current timer at once.
 */
using UnityEngine;

public class Garden : MonoBehaviour {

    public enum PlantType{
        None,
        Pumpkin,
        Wheat
    }
    PlantType type;

    /// <summary>
    /// Only Pumpkin has setup; None and Wheat just store the type, and the existing plant, timer
    /// and scale stay as they are.
    /// </summary>
    public PlantType Type{
        get{
            return type;
        }
        set{
            type = value;
            switch(type){
                case PlantType.Pumpkin:
                    growthTime = 60f;
                    timer = 0f;
                    deltaScaleTime = 5f;
                    deltaScaleTimer = 0f;

                    // A previous plant is destroyed first, so each plot holds at most one model.
                    if(plant != null){
                        Destroy(plant.gameObject);
                    }
                    var plant_obj = Instantiate(Resources.Load<GameObject>("Farming/Pumpkin"));
                    plant_obj.name = "Pumpkin";
                    plant = plant_obj.transform;
                    plant.parent = transform;
                    // Random offset of up to 0.25 on x and z and a random yaw vary each plot's
                    // look.
                    plant.localPosition = new Vector3(Random.Range(-0.25f, 0.25f), 0.2f, Random.Range(-0.25f, 0.25f));
                    plant.localRotation = Quaternion.Euler(0, Random.Range(0f, 360f), 0);
                    plant.localScale = new Vector3(0.01f, 0.01f, 0.01f);
                break;
            }
        }
    }

    public float growthTime = 600f;
    public float timer;

    public float deltaScaleTime = 30f;
    /// <summary>
    /// Scale updates happen only when this passes deltaScaleTime, so growth shows in steps rather
    /// than every frame.
    /// </summary>
    float deltaScaleTimer;

    /// <summary>
    /// Set once growth finishes. It is cleared again if the timer falls back below growthTime, for
    /// example after the type is set again.
    /// </summary>
    bool end;

    public Transform plant;

    public bool IsEnd{
        get{
            return end;
        }
    }

	void Start () {
	
	}

    void FixedUpdate () {
        if(Game.Instance.state == Game.GameState.Game){
            // Nothing grows without a type and a model.
            if(type == PlantType.None || plant == null){
                return;
            }

            if(timer < growthTime){
                timer += Time.fixedDeltaTime;
                deltaScaleTimer += Time.fixedDeltaTime;
                if(deltaScaleTimer > deltaScaleTime){
                    deltaScaleTimer = 0f;
                    if(type == PlantType.Pumpkin){
                        // Scale is the fraction grown. With Pumpkin's 60 s and 5 s steps, about 30
                        // s in, the scale becomes about 0.5.
                        plant.localScale = Vector3.one * timer / growthTime;
                    }
                }
                if(end){
                    end = false;
                }
            }else if(!end){
                // Full size is set exactly once, since the step scaling can stop short of 1.
                plant.localScale = Vector3.one;
                end = true;
            }
        }
    }

    /// <summary>
    /// Sets the scale straight from timer/growthTime, without waiting for the next step.
    /// </summary>
    public void Reset(){
        if(type == PlantType.None || plant == null){
            return;
        }

        if(timer < growthTime){
            plant.localScale = Vector3.one * timer / growthTime;
        }else{
            plant.localScale = Vector3.one;
        }
    }
}
