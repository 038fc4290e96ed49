using UnityEngine;
using InfiniteRunner.Game;

namespace InfiniteRunner.Player
{
    /// <summary>
    /// Used to regulate jumpings using a trigger 
    /// needs to collide with the player and has to have 1 collider
    ///  
    /// </summary>

	[RequireComponent (typeof (BoxCollider))]
	public class JumpTrigger : MonoBehaviour 
	{
		/// <summary>
		/// Range only limits the Inspector; values set from code are not clamped.
		/// </summary>
		[Range(0,10)]
		public 		float 	jumpStartY;
        [Range(1.2f, 3)]
        public		float 	jumpStrength = 1.2f;
        [SerializeField]
        private     bool    activateJumpWhenInAir;

        public void OnTriggerEnter(Collider other){
            //Only players!
            if (other.gameObject.layer==_Cn.layer_Player){
                // Assumes every collider on the player layer carries a PlayerController.
                var playerCtrl = other.GetComponent<PlayerController>();

                if (playerCtrl.IsOwner){

                    // An airborne player jumps again only when activateJumpWhenInAir is set.
                    if (!playerCtrl.InAir() || activateJumpWhenInAir){
                        PlayerController.instance.Jump(jumpStartY, jumpStrength);
                    }

                }
            }
        }
	}
}
