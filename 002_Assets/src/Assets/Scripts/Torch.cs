/*
 * Drives an equipped torch's light. While a TorchInventoryItem is attached and its timer is
 * positive, each Game-state physics step burns the timer down. Otherwise the light fades out with
 * SmoothDamp, the flame emission follows the same fraction of its maximum, and any burnt-out item
 * is dropped from the player's inventory and detached. ResetTorch attaches or detaches an item and
 * sets the light immediately. TimeValue reports the fraction of burn time left.
 */
using UnityEngine;

namespace Survival{
    public class Torch : MonoBehaviour {

        public TorchInventoryItem torchItem;

        public Light light;
        /// <summary>
        /// Current intensity during the fade, copied to light each step.
        /// </summary>
        float lightIntensity;
        float lightIntensitySpeed;
        
        public ParticleSystem flame;
        public float flameRate;

        /// <summary>
        /// Set when the fade ends, so the light is not updated again until ResetTorch.
        /// </summary>
        bool off;
        
        public float maxLightIntensity = 2f;

        void Start () 
        {
            
        }
        
        void FixedUpdate () 
        {
            if(Game.Instance.state == Game.GameState.Game){
                if(torchItem != null && torchItem.torchTimer > 0){
                    torchItem.torchTimer -= Time.fixedDeltaTime;
                }else{
                    if(!off){
                        lightIntensity = Mathf.SmoothDamp(lightIntensity, 0, ref lightIntensitySpeed, 0.5f);

                        // Flame emission follows the light. Example: intensity 1 with maximum 2
                        // gives 0.5 × flameRate.
                        float percent = lightIntensity / maxLightIntensity;
                        // Below 0.2 the fade snaps to zero, since SmoothDamp only approaches 0.
                        if(lightIntensity < 0.2f){
                            lightIntensity = 0;
                            percent = 0;
                            off = true;
                        }
                        
                        light.intensity = lightIntensity;
                        flame.emissionRate = percent * flameRate;
                    }
                    
                    // The item is dropped in the same step its timer runs out; the fade continues
                    // on later steps without it.
                    if(torchItem != null){
                        torchItem.ui.playerInventory.DropItem(torchItem);
                        torchItem = null;
                    }                    
                }
            }
        }

        /// <summary>
        /// Null switches the light off at once; an item relights at full intensity. The fade
        /// velocity is reset either way.
        /// </summary>
        public void ResetTorch(TorchInventoryItem _torch){
            torchItem = _torch;
            if(_torch == null){
                light.intensity = 0;
                flame.emissionRate = 0;
                lightIntensitySpeed = 0;
                off = true;
            }else{
                light.intensity = maxLightIntensity;
                lightIntensity = maxLightIntensity;
                flame.emissionRate = flameRate;
                lightIntensitySpeed = 0;
                off = false;
            }
        }

        /// <summary>
        /// Remaining burn fraction in 0–1; 0 with no torch.
        /// </summary>
        public float TimeValue(){
            if(torchItem == null){
                return 0;
            }else{
                return Mathf.Clamp01(torchItem.torchTimer / torchItem.torchTime);
            }
        }
    }
}
