// Stands in for the Curved World shader asset's controller (VacuumShaders.CurvedWorld): the world's
// bend amounts, kept for the renderer; nothing is drawn here.
using UnityEngine;

namespace VacuumShaders.CurvedWorld
{
    public class CurvedWorld_Controller : MonoBehaviour
    {
        public float _V_CW_Bend_X;
        public float _V_CW_Bend_Y;
    }
}
