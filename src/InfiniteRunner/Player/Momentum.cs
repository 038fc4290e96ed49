/*
 * Declares a component with no fields or methods, so attaching it adds no behaviour.
 */
using UnityEngine;
using InfiniteRunner.Game;

namespace InfiniteRunner.Player
{
	public class Momentum : MonoBehaviour {
	}
}
