using UnityEngine;

namespace InfiniteRunner {
/// <summary>
/// The component IndependentUpdate puts on its single "frameCounter" object. It holds no logic:
/// IndependentUpdate.frameCounter can only be set inside IndependentUpdate, and nothing reads it.
/// </summary>
public class IndependentUpdateCounter : MonoBehaviour {
}
}
