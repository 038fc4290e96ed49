/*
 * Revive panel that runs the shared revive setup on entry and then shows the current revive cost.
 */
using UnityEngine;
using UnityEngine.UI;

namespace InfiniteRunner.Game.GUI
{
    public class CanvasLogicReviveAvailable : CanvasLogicReviveParent
    {
        [SerializeField]
        private Text reviveCostText;

        public override void OnEnter()
        {
            base.OnEnter();
            reviveCostText.text = DataManager.instance.GetReviveCost().ToString();
        }
    }
}
